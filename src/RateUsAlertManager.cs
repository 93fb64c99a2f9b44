/*
 * Offers the rate-us popup when a level ends: first once the level named by
 * GameSettings.showRateUsAfterLevel is reached, then again each time amountAfterLastRateUs more
 * levels have ended, until the player agrees to rate (the store page opens). Both marks live in
 * PlayerPrefs.
 */
using UnityEngine;

public class RateUsAlertManager : MonoBehaviour
{
    const string _ratedKey = "RateUsRated";
    const string _levelsSinceKey = "RateUsLevelsSince";

    public GameObject rateUsPopupPrefab;
    public string storeUrl;

    private static RateUsAlertManager _instance;
    public static RateUsAlertManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(RateUsAlertManager)) as RateUsAlertManager;
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void CheckRateUs(int levelId)
    {
        if (PlayerPrefs.GetInt(_ratedKey, 0) == 1)
        {
            return;
        }
        // -1: not offered yet; otherwise the levels ended since the last offer.
        int levelsSince = PlayerPrefs.GetInt(_levelsSinceKey, -1);
        if (levelsSince < 0)
        {
            if (levelId < GameSettings.showRateUsAfterLevel)
            {
                return;
            }
        }
        else if (++levelsSince < GameSettings.amountAfterLastRateUs)
        {
            PlayerPrefs.SetInt(_levelsSinceKey, levelsSince);
            PlayerPrefs.Save();
            return;
        }
        PlayerPrefs.SetInt(_levelsSinceKey, 0);
        PlayerPrefs.Save();

        GameObject popupObject = NGUITools.AddChild(PopupStack.Instance.gameObject, rateUsPopupPrefab);
        RateUsPopup popup = popupObject.GetComponent<RateUsPopup>();
        popup.onChoice1 = OnRate;
        PopupStack.Instance.OpenPopup(popupObject);
    }

    private void OnRate()
    {
        PlayerPrefs.SetInt(_ratedKey, 1);
        PlayerPrefs.Save();
        Application.OpenURL(storeUrl);
    }

    public void ClearHistory()
    {
        PlayerPrefs.DeleteKey(_ratedKey);
        PlayerPrefs.DeleteKey(_levelsSinceKey);
        PlayerPrefs.Save();
    }
}
