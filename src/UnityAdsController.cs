/*
 * Persistent singleton that initializes Unity Ads and gates ordinary ads. Show requires a time
 * cooldown, a count of completed levels taken from the "OnLevelCompleted" message, and a passed
 * start level. Once the adsRewardableSequence count is reached, it draws the ad from a rewardable
 * zone when one is ready. ShowRewardableAd bypasses these gates and only broadcasts the result.
 * IsAdsRemoved is stored in PlayerPrefs.
 */
using UnityEngine;

using UnityEngine.Advertisements;

public class UnityAdsController : MonoBehaviour {
	
	static UnityAdsController _instance = null;
	public static UnityAdsController Instance {

		get {
			return _instance;
		}
	}

	#region Counters
	int gamesPlayedCounter = 0;
	int rewardableSequenceCounter = 0;
	#endregion

	int NextTimeForAd { get; set; }

	void Awake(){
		
		if (!_instance) {
			_instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
			return;
		}

		if (Advertisement.isSupported) {
			Advertisement.allowPrecache = true;
			Advertisement.Initialize (GameSettings.unityAdsAppId, GameSettings.unityAdsTestMode);
		} else {
			Debug.Log ("UnityAds platform not supported");
		}
		// No ad can appear until adsFirstLaunchDelay has passed after startup, measured in the
		// units of TimeUtils.GetTimeStamp.
		NextTimeForAd = GetCurrentTime () + GameSettings.adsFirstLaunchDelay;
		gamesPlayedCounter = 0;
		rewardableSequenceCounter = 0;
	}

	void OnEnable () {
		Messenger.AddListener ("OnLevelCompleted", OnLevelCompleted);
	}

	void OnDisable () {
		Messenger.RemoveListener ("OnLevelCompleted", OnLevelCompleted);
	}

	public void Show(string zoneId = null) {
		// An adsGamesPlayedDelay of 0 blocks Show entirely. With a value of 3, three level
		// completions are needed since the last ad.
		if (GetCurrentTime () < NextTimeForAd || GameSettings.adsGamesPlayedDelay == 0 || (GameSettings.adsGamesPlayedDelay != 0 && gamesPlayedCounter < GameSettings.adsGamesPlayedDelay)) {
			return;
		}
		if(LevelStateManager.Instance.GetLevelState(GameSettings.adsStartShowAfterLevel) != NodeState.PASSED){
			return;
		}

		// With adsRewardableSequence 3, after two counted ads the counter is 2, and 2+1 >= 3
		// selects the rewardable zone.
		if (GameSettings.adsRewardableSequence != 0 && rewardableSequenceCounter + 1 >= GameSettings.adsRewardableSequence) {
			// The rewardable zone is the zone id with "Rewardable" appended; a null zone id stays
			// null.
			string rewardableZoneId = zoneId == null ? null : zoneId + "Rewardable";
			if (Advertisement.isReady (rewardableZoneId)) {
				var options = new ShowOptions {
					pause = true,
					resultCallback = (result) => {
						// The cooldown and both counters reset on every result, including a
						// failure.
						NextTimeForAd = GetCurrentTime() + GameSettings.adsCooldownDelay;
						gamesPlayedCounter = 0;
						rewardableSequenceCounter = 0;
						Messenger.Broadcast<ShowResult, string>("OnRewardableAdViewed", result, rewardableZoneId);
					}
				};
				Advertisement.Show (rewardableZoneId, options);
			} else {
				ShowNotRewardableAd(zoneId);
			}
		} else {
			ShowNotRewardableAd(zoneId);
		}
	}

	void ShowNotRewardableAd(string zoneId = null){
		if (Advertisement.isReady(zoneId)) {
			var options = new ShowOptions {
				pause = true,
				resultCallback = (result) => {
					// A failed show leaves the cooldown and counters unchanged, so the next call
					// can try again.
					if (result != ShowResult.Failed) {
						NextTimeForAd = GetCurrentTime() + GameSettings.adsCooldownDelay;
						gamesPlayedCounter = 0;
						rewardableSequenceCounter ++;
					}
				}
			};
			Advertisement.Show (zoneId, options);
		}
	}

	public void ShowRewardableAd(string zoneId = null){
		if (Advertisement.isReady (zoneId)) {
			var options = new ShowOptions {
				pause = true,
				resultCallback = (result) => {
					Messenger.Broadcast<ShowResult, string>("OnRewardableAdViewed", result, zoneId);
				}
			};
			Advertisement.Show (zoneId, options);
		}
	}

	int GetCurrentTime() {
		return TimeUtils.GetTimeStamp ();
	}

	void OnLevelCompleted ()
	{
		gamesPlayedCounter ++;
	}

	#region Setters
	public bool IsAdsRemoved {
		set {
			PlayerPrefs.SetInt ("AdRemoved", value ? 1 : 0);
			PlayerPrefs.Save();
		}

		get {
			// A missing key reads as 0, so ads stay on until removal is stored.
			return PlayerPrefs.GetInt ("AdRemoved") == 1;
		}
	}
	#endregion

}
