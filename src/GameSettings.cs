/*
 * Central static configuration: fixed endpoints and flags, plus tunable values that come from a
 * server and are cached on the device. Almost all read-only properties read one shared
 * GameSettingsData instance; a few return fixed values instead. Awake fills that instance from the
 * JSON stored in PlayerPrefs, and Start requests fresh settings. A successful response replaces
 * the values and rewrites the cache, so callers see cached values until the download lands. Every
 * response ends with the SettingsDownloaded broadcast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameSettings : MonoBehaviour
{
    public static readonly string levelsURL = "http://dev.levels.example/chess-tetris/editor/get_levels_2.php";
    public static readonly string settingsURL = "http://api.settings.example/api/3/settings";

    public static float shiftDuration = 0.5f;

    /// <summary>
    /// Gates the debug logs in this class and in InfoLoader.
    /// </summary>
    public static bool debugMode = false;

    //tapjoy
    public static readonly string tapjoyEventId = "YOUR_TAPJOY_EVENT_ID";

    //unity ads
    public static readonly bool unityAdsTestMode = false;
    public static readonly string unityAdsAppId = "YOUR_UNITY_ADS_APP_ID";

    #region Settings

    /// <summary>
    /// Shared by every property below; it starts with defaults, is filled from the cache in Awake,
    /// and is filled again from the server on download.
    /// </summary>
    private static GameSettingsData settingsData = new GameSettingsData();

    //энергия
    public static int energyRebootTimeMin
    {
        get { return settingsData.energyRebootTimeMin; }
    }

    //стоимость мегаджампа (не спосбности)
    public static int megaJumpEnergyPrice
    {
        // Fixed, not taken from settingsData, so downloaded settings cannot change it.
        get { return 0; }
    }

    //бесплатный тайсэйф
    public static int saveMeTimeFree
    {
        // Fixed large value that is also independent of settingsData.
        get { return 999999999; }
    }

    //бесплатный мувсэйф
    public static int saveMeMovesFree
    {
        get { return 999999999; }
    }

    //кристаллов с новым кристаллом
    public static int maxExtraCrystalsSpawn
    {
        get { return settingsData.maxExtraCrystalsSpawn; }
    }

    //кристаллов за дополнительные ходы\секунды
    public static int movesToCrystals
    {
        get { return settingsData.movesToCrystals; }
    }

    //кристаллов за секунды
    public static int secToCrystals
    {
        get { return settingsData.secToCrystals; }
    }

    //количество покупаемых ходов\секунд
    public static int purchaseMovesQuantiy
    {
        get { return settingsData.purchaseMovesQuantiy; }
    }

    //количество покупаемых ходов\секунд
    public static int purchaseSecondsQuantity
    {
        get { return settingsData.purchaseSecondsQuantity; }
    }

    // Показывать Ads начиная с N-го сеанса
    public static int adsFirstLaunchDelay
    {
        get { return settingsData.adsFirstLaunchDelay; }
    }

    // Ждать N секунд после просмотра ads
    public static int adsCooldownDelay
    {
        get { return settingsData.adsCooldownDelay; }
    }

    // Ждать N сыгранных уровней после просмотра ads
    public static int adsGamesPlayedDelay
    {
        get { return settingsData.adsGamesPlayedDelay; }
    }

    public static int adsEnergyReward
    {
        get { return settingsData.adsEnergyReward; }
    }

    // Показывать видео и интерстр начиная с N уровня
    public static int adsStartShowAfterLevel
    {
        get { return settingsData.adsStartShowAfterLevel; }
    }

    // Вставлять по очереди юнити (1) и чарбуст (0)
    public static int adsRewardableSequence
    {
        get { return settingsData.adsRewardableSequence; }
    }

    public static int pushTimerEnable
    {
        get { return settingsData.pushTimerEnable; }
    }

    public static int pushTimerTime
    {
        get { return settingsData.pushTimerTime; }
    }

    public static int pushEnergyFullEnable
    {
        get { return settingsData.pushEnergyFullEnable; }
    }

    public static int showRateUsAfterLevel
    {
        get { return settingsData.showRateUsAfterLevel; }
    }

    public static int amountAfterLastRateUs
    {
        get { return settingsData.amountAfterLastRateUs; }
    }

    public static int showTapjoyAfterLevel
    {
        // Exposed under a different name than the settingsData field tapjoyAfterLevel.
        get { return settingsData.tapjoyAfterLevel; }
    }

    public static bool showInAppPurchases
    {
        get { return settingsData.showInAppPurchases; }
    }

    public static ScoreData scoreData
    {
        get { return settingsData.scoreData; }
    }

    public static int facebookLoginRewardInBozons
    {
        get { return settingsData.facebookLoginRewardInBozons; }
    }

    public static float pressTileHintTime
    {
        get { return settingsData.pressTileHintTime; }
    }

    public static CharactersData charactersData
    {
        get { return settingsData.charactersData; }
    }

    public static ShipsData shipsData
    {
        get { return settingsData.shipsData; }
    }

    public static OtherPurchasesData otherPurchasesData
    {
        get { return settingsData.otherPurchasesData; }
    }

    #endregion


    #region Server responses const
    /// <summary>
    /// The item and general identifiers differ for remove-ads and moves but use the same strings
    /// for time and energy.
    /// </summary>
    public const string skuItemRemoveAds = "noads";
    public const string skuItemAddTime = "time";
    public const string skuItemAddMoves = "move";
    public const string skuItemRestoreEnergy = "bozon";

    public const string skuGeneralRemoveAds = "remove_ads";
    public const string skuGeneralAddTime = "time";
    public const string skuGeneralAddMoves = "moves";
    public const string skuGeneralRestoreEnergy = "bozon";

    #endregion

    /// <summary>
    /// Stored directly in PlayerPrefs under key z with default 0 rather than in settingsData; every
    /// set saves to disk at once.
    /// </summary>
    public static int Z
    {
        get
        {
            return PlayerPrefs.GetInt("z", 0);
        }
        set
        {
            PlayerPrefs.SetInt("z", value);
            PlayerPrefs.Save();
        }
    }

    public static int lastLevelWithArrows 
    {
        get
        {
            return settingsData.showArrowsLastLevel;
        }
    }

    /// <summary>
    /// Constant, unlike lastLevelWithArrows, which comes from downloaded settings.
    /// </summary>
    public const int lastLevelWithHints = 7;

	public static int facebookSyncAfterLevel
    {
        get
        {
            return settingsData.facebookSyncAfterLevel;
        }
	}

	public static int facebookSyncRepeatLevels
	{
        get
        { 
            return settingsData.facebookSyncRepeatLevels;
        }
	}

	public static int chartBoostSessionStart
	{
        get
        {
            return settingsData.chartBoostSessionStart;
        }
	}
	
	public static int chartBoostAdDelayAtStart
	{
        get
        {
            return settingsData.chartBoostAdDelayAtStart;
        }
	}
	
	public static int chartBoostTimeInterval
	{
        get
        {
            return settingsData.chartBoostTimeInterval;
        }
	}
	
	public static int chartBoostAdGamesPlayedCount
	{
        get
        {
            return settingsData.chartBoostAdGamesPlayedCount;
        }
	}
	
	public static int purchaseTimeOut
	{
        get
        {
            return settingsData.purchaseTimeOut;
        }
	}
	
	public static int restoreTimeOut
	{
        get
        {
            return settingsData.restoreTimeOut;
        }
	}
	
	public static int intelegentMovesLeft
	{
        get
        {
            return settingsData.intelegentMovesLeft;
        }
	}

	public static int intelegentTimeLeft
	{
        get
        {
            return settingsData.intelegentTimeLeft;
        }
	}

	public static int intelegentNonLineObjectOnField
	{
        get
        {
            return settingsData.intelegentNonLineObjectOnField;
        }
	}
	
	public static int intelegentObjectiveLeft
	{
        get
        {
            return settingsData.intelegentObjectiveLeft;
        }
	}
	
	#region MonoBehaviours
	
	void Awake()
	{
		// Without a cache the default {} is parsed; when parsing yields null, the defaults stay.
		string storedGameSettingsData = PlayerPrefs.GetString("gameSettings", "{}");
		Hashtable storedGameSettingsDataHashtable = MiniJsonExtensions.hashtableFromJson(storedGameSettingsData);
		if(storedGameSettingsDataHashtable != null)
			settingsData.FromJson(storedGameSettingsDataHashtable);
	}
	
	void Start()
	{
		DownloadSettings();
	}
	#endregion

	#region Network
	void OnDownloadSuccess(Response responce) {
		// Only a 200 response that carries a settings table updates and re-caches the values. The
		// broadcast and the blocker closing run for every response, so listeners are notified even
		// when the response is unusable.
		if(responce.code == 200) {
			Hashtable hashtable = ((SettingsResponse) responce).gameSettingData;
			if(hashtable != null)
			{
				settingsData.FromJson(hashtable);
				StoreGameSettings();
			}
		}
		Messenger.Broadcast("SettingsDownloaded");
        PopupStack.Instance.CloseRequestBlocker(responce.request);
	}

	void StoreGameSettings()
	{
		// Persists the whole settingsData as JSON so the next Awake can restore it without the
		// network.
		PlayerPrefs.SetString("gameSettings", MiniJSON.jsonEncode(settingsData));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Checks reachability once a second and starts the download on the first reachable check, then
	/// ends.
	/// </summary>
	IEnumerator RefreshDownloadSettings() {
		while(true) {
			yield return new WaitForSeconds(1f);
			if(debugMode) Debug.Log("SendResponce to download settings again.");

			if(DeviceUtils.IsNetworkReachable) {
				DownloadSettingsCont();
				yield break;
			}
		}
	}

	/// <summary>
	/// Downloads now when the network is reachable; otherwise it defers to the polling coroutine.
	/// </summary>
	public void DownloadSettings() {
		if(!DeviceUtils.IsNetworkReachable) {
			if(debugMode) Debug.Log("Internet connection is missing");
			StartCoroutine(RefreshDownloadSettings());
			return;
		}

		DownloadSettingsCont();
	}

	void DownloadSettingsCont() {
		StopCoroutine(RefreshDownloadSettings());
		Request request = NetworkController.Instance.CreateRequest();
		// Sends a typed request to settingsURL; the response arrives in OnDownloadSuccess.
		NetworkController.Instance.GenericSend<SettingsResponse>(request, settingsURL, 
		                                                      new Callback<SettingsResponse>(OnDownloadSuccess));
	}

	#endregion
}
