/*
 * Settings screen whose check marks are shown when a setting is off, so each toggle handler flips
 * its setting and then re-derives the mark from the new value. While enabled it keeps the login
 * button label in step with authentication messages and language changes. The remaining handlers
 * forward to managers for data download, back navigation, the about view and a full reset of
 * stored progress.
 */
using UnityEngine;

public class SettingsView : BaseView 
{
	public UIToggle toggle;
	public GameObject buttonLogin;
	public GameObject checkMusic;
	public GameObject checkEffects;
	public GameObject checkNotifications;

    public void OnEnable()
	{
		 // A visible check object means the option is off.
		 checkMusic.SetActive (!SoundExtensions.IsMusicOn);
		 checkEffects.SetActive (!SoundExtensions.IsEffectsOn);
		 checkNotifications.SetActive (!LocalNotificationsManager.Instance.IsAllowed);

		// The toggle mirrors whether saved level states may be used.
		toggle.value = LevelStateManager.Instance.CanUseStates();
        
        Messenger.AddListener<bool>("OnAuthentication", OnAuthentication);
        Localization.onLocalize += UpdateLocalization;

        // Sets the label once right away from the current state, not only when a message arrives.
        OnAuthentication(FacebookController.IsAuthenticated);
	}

    public void OnDisable()
    {
        Messenger.RemoveListener<bool>("OnAuthentication", OnAuthentication);
        Localization.onLocalize -= UpdateLocalization;
    }

    /// <summary>
    /// After a language change the label is rebuilt from the current authentication state.
    /// </summary>
    void UpdateLocalization()
    {
        buttonLogin.GetComponentInChildren<UILabel>().text = FacebookController.IsAuthenticated ? Localization.Get("btn_facebook_logout") : Localization.Get("btn_facebook");
    }

    public void OnAuthentication(bool isAuthenticated)
    {
        buttonLogin.GetComponentInChildren<UILabel>().text = isAuthenticated ? Localization.Get("btn_facebook_logout") : Localization.Get("btn_facebook");
    }

	public void OnMusicEvent()
	{
		// Music is switched through MusicController, and the mark is read back from
		// SoundExtensions afterwards.
		MusicController.Instance.On(!SoundExtensions.IsMusicOn);
		checkMusic.SetActive (!SoundExtensions.IsMusicOn);
	}

	public void OnEffectEvent()
	{
		SoundExtensions.IsEffectsOn = !SoundExtensions.IsEffectsOn;
		checkEffects.SetActive (!SoundExtensions.IsEffectsOn);
	}

	public void OnNotificationsEvent()
	{
		LocalNotificationsManager.Instance.IsAllowed = !LocalNotificationsManager.Instance.IsAllowed;
		checkNotifications.SetActive (!LocalNotificationsManager.Instance.IsAllowed);
	}

	public void OnLoadDataEvent()
	{
        LevelManager.Instance.Download();
	}

	public void OnCloseSettingsEvent()
	{
		MainViewManager.Instance.OnPreviousViewButton();
	}
    
    public void OnUsePlayerHistoryChanged()
    {
        // Stores the toggle's new value as the saved-state permission.
        LevelStateManager.Instance.ChangeCanUseStates(toggle.value);
    }

    public void OnInfoViewEvent()
    {
        MainViewManager.Instance.OnAboutViewOpen();
    }

    /// <summary>
    /// Energy is refilled and its timer cleared before the events fire, so listeners see the
    /// refilled value. The rest clears level history and re-enables saved states along with the
    /// toggle, resets popup, purchase-alert and rating history, restores ads, logs out, clears the
    /// login-popup flag, and clears character and ship history.
    /// </summary>
    public void OnClearHistoryEvent()
    {
        // Реинициализация энергии
        EnergySystem.Instance.currentEnergy = EnergySystem.GetMaxEnergy();
        EnergySystem.Instance.ClearTime();
		if (EnergySystem.Instance.energyChangedEvent != null)
			EnergySystem.Instance.energyChangedEvent(EnergySystem.Instance.currentEnergy);
		if (EnergySystem.Instance.restoreTimerChangedEvent != null)
			EnergySystem.Instance.restoreTimerChangedEvent (EnergySystem.Instance.RestoreTimer);

        LevelStateManager.Instance.ClearHistory();
        LevelStateManager.Instance.ChangeCanUseStates(true);
        toggle.value = true;
        SaveMePopup.ClearHistory();
        BaseObject.RefreshPopupPrefs();
        IAPAlertTrigger.ClearHistory();
        RateUsAlertManager.Instance.ClearHistory();
        OnRenewAdsDev();
        FacebookController.Instance.Logout();
        PlayerPrefs.SetInt("loginPopupWasSeen", 0);
        PlayerPrefs.Save();
        PlayersController.Instance.ClearAllHistory();
        ShipsController.Instance.ClearAllHistory();
    }

    /// <summary>
    /// Same energy reset as at the start of OnClearHistoryEvent, without touching any other
    /// history.
    /// </summary>
    public void OnRenewEnergy()
    {
        // Реинициализация энергии
		EnergySystem.Instance.currentEnergy = EnergySystem.GetMaxEnergy ();
		EnergySystem.Instance.ClearTime ();
		if (EnergySystem.Instance.energyChangedEvent != null)
			EnergySystem.Instance.energyChangedEvent (EnergySystem.Instance.currentEnergy);
		if (EnergySystem.Instance.restoreTimerChangedEvent != null)
			EnergySystem.Instance.restoreTimerChangedEvent (EnergySystem.Instance.RestoreTimer);
    }

	/// <summary>
	/// Works as a toggle: it logs out when authenticated, otherwise it logs in.
	/// </summary>
	public void OnFacebookLoginEvent()
	{
		if (FacebookController.IsAuthenticated)
        {
            FacebookController.Instance.Logout();
            return;
        }

        FacebookController.Instance.Login();
	}

    public void OnRemoveAdsDev()
    {
        // Sets the ads-removed flag directly, with no purchase.
        UnityAdsController.Instance.IsAdsRemoved = true;

        MainScreenView view = MainViewManager.Instance.mainScreenView.GetComponent<MainScreenView>();
    }

    public void OnRenewAdsDev()
    {
        UnityAdsController.Instance.IsAdsRemoved = false;

        MainScreenView view = MainViewManager.Instance.mainScreenView.GetComponent<MainScreenView>();
    }
}
