/*
 * Shows Chartboost's interstitial when the levels map opens, as the downloaded settings allow:
 * from the chartBoostSessionStart-th session on, not before chartBoostAdDelayAtStart seconds after
 * launch, then at least chartBoostTimeInterval seconds and chartBoostAdGamesPlayedCount finished
 * games apart; never once ads were removed. The next interstitial is kept cached.
 */
using ChartboostSDK;
using UnityEngine;

public class ChartboostManager : MonoBehaviour
{
    private static ChartboostManager _instance;
    private int nextTimeForAd;
    private int gamesPlayedCounter;

    public static ChartboostManager Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        if (_instance)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            nextTimeForAd = TimeUtils.GetTimeStamp() + GameSettings.chartBoostAdDelayAtStart;
            Chartboost.cacheInterstitial(CBLocation.Default);
        }
    }

    void OnEnable()
    {
        Messenger.AddListener("OnLevelCompleted", OnLevelCompleted);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("OnLevelCompleted", OnLevelCompleted);
    }

    void OnLevelCompleted()
    {
        gamesPlayedCounter++;
    }

    public void ShowInterstitial()
    {
        if (UnityAdsController.Instance.IsAdsRemoved
            || GameAnaliticsParametrProcessor.SessionNumber < GameSettings.chartBoostSessionStart
            || TimeUtils.GetTimeStamp() < nextTimeForAd
            || gamesPlayedCounter < GameSettings.chartBoostAdGamesPlayedCount)
        {
            return;
        }
        if (Chartboost.hasInterstitial(CBLocation.Default))
        {
            Chartboost.showInterstitial(CBLocation.Default);
            nextTimeForAd = TimeUtils.GetTimeStamp() + GameSettings.chartBoostTimeInterval;
            gamesPlayedCounter = 0;
        }
        Chartboost.cacheInterstitial(CBLocation.Default);
    }
}
