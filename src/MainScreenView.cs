/*
 * Main menu screen whose button handlers forward to MainViewManager, the leaderboard and
 * achievements services, the shop and the login controller. While enabled it listens for the
 * authentication message, and it shows the login button whenever the user is not authenticated.
 */
using UnityEngine;

public class MainScreenView : BaseView
{
	public GameObject buttonLogin;
	public GameObject buttonRemoveAd;

	private void Awake()
	{
	}

	public void OnEnable()
	{
        Messenger.AddListener<bool>("OnAuthentication", OnAuthentication);

        // The login button starts visible only when not authenticated.
        buttonLogin.SetActive(!FacebookController.IsAuthenticated);
    }

	public void OnDisable()
	{
        Messenger.RemoveListener<bool>("OnAuthentication", OnAuthentication);
    }

    private void adPurchased(Product prod)
	{
	}

    void OnAuthentication(bool isAuthenticated)
    {
        // Only a failed or lost authentication reveals the button; a successful one leaves it as
        // it is.
        if (!isAuthenticated)
        {
            buttonLogin.SetActive(true);
        }      
    }

    public void OnPlayEvent()
    {
        // The level map is centred on the last opened level before the levels view opens, so the
        // map appears already focused.
        MainViewManager.Instance.LevelMapPosition(LevelStateManager.Instance.GetLastOpened());
        MainViewManager.Instance.OnLevelsViewEvent();
    }

    public void OnSettingsEvent()
    {
        MainViewManager.Instance.OnSettingsViewEvent();
    }

    public void OnInfoViewEvent()
    {
        MainViewManager.Instance.OnInfoViewEvent();
    }

    public void OnRemoveAdsEvent()
	{
        // When ads are already removed, only a message is shown and no purchase starts.
        if (UnityAdsController.Instance.IsAdsRemoved)
        {
            PopupStack.Instance.ShowMessage(Localization.Get("msg_AdsWasRemoved"));
            return;
        }

        #region billing

        Product remove_ads = ShopManager.Instance.Find("remove_ads");

        ShopManager.Instance.Purchase(remove_ads);

        #endregion
    }

    public void OnLiderBoardShow()
    {
        LeaderBoardsManager.Instance.OnShowLeaderBoard();
    }

    public void OnAchievementsShow()
    {
        Social.ShowAchievementsUI();
    }

    public void OnFacebookLoginEvent()
    {
        FacebookController.Instance.Login();
    }
}
