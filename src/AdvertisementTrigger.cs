/*
 * Decides whether and how to show an ad for a scene object. ShowAd and ShowRewardableAd may first
 * open a full-energy popup instead. Otherwise ShowAdWithoutFullCheck checks network reachability
 * and ad readiness, then starts a coroutine that waits the configured delay and passes the request
 * to the ads controller. Failures open the connection-error popup with a localized message, but
 * only when that prefab is assigned. Start sets mStarted so that OnEnable, which Unity calls
 * before Start on first activation, does not show a second ad then.
 */
using UnityEngine;
using System.Collections;

public class AdvertisementTrigger : MonoBehaviour {
	public bool showOnStart = true;
	public float delay = 0f;
	public string regionId = null;
	public bool rewardable = false;
	bool mStarted = false;
	public GameObject connectionErrorPopup;
	public GameObject fullEnergyPopup;

	void Start () {
		mStarted = true;
		if (showOnStart) {
			ShowAd ();
		}
	}

	void OnEnable() {
		if (mStarted && showOnStart) {
			ShowAd();
		}
	}

	void OnViewEnter(){
		if (showOnStart) {
			ShowAd ();
		}
	}

	/// <summary>
	/// Returns at once when ads have been removed; ShowRewardableAd has no such check.
	/// </summary>
	public void ShowAd(){
		if (UnityAdsController.Instance.IsAdsRemoved) {
			return;
		}

		if (EnergySystem.Instance.IsFull () && fullEnergyPopup != null){
			GameObject fep = NGUITools.AddChild(transform.parent.gameObject, fullEnergyPopup);
			PopupStack.Instance.OpenPopup(fep);
		}else{
			ShowAdWithoutFullCheck();
		}
	}

	public void ShowRewardableAd(){
		if (!DeviceUtils.IsNetworkReachable) {
			if (connectionErrorPopup != null) {
				ShowWarning(Localization.Get("const_error_noAccess"));
			}
			return;
		}

		if (EnergySystem.Instance.IsFull () && fullEnergyPopup != null) {
			GameObject fep = NGUITools.AddChild(transform.parent.gameObject, fullEnergyPopup);
			PopupStack.Instance.OpenPopup(fep);
		} else {
			ShowAdWithoutFullCheck ();
		}
	}

	public void ShowAdWithoutFullCheck(){
		if (!DeviceUtils.IsNetworkReachable) {
			if (connectionErrorPopup != null) {
				ShowWarning(Localization.Get("const_error_noAccess"));
			}
			return;
		}

		// An empty or null regionId is passed as null, the same conversion ShowAdCoroutine and
		// AdIsReady use, so all three query the same zone.
		if (!UnityEngine.Advertisements.Advertisement.isReady (System.String.IsNullOrEmpty (regionId) ? null : regionId)) {
			if (connectionErrorPopup != null) {
				ShowWarning(Localization.Get("lbl_ads_is_missing"));
			}
			return;
		}

		StartCoroutine (ShowAdCoroutine ());
	}

	void ShowWarning(string warning){
		GameObject warningPopup = NGUITools.AddChild(transform.parent.gameObject, connectionErrorPopup);
		// The connectionErrorPopup prefab must carry an EnergyRewardPopup component, because the
		// message text is set through it.
		warningPopup.GetComponent<EnergyRewardPopup>().SetText(warning);
		PopupStack.Instance.OpenPopup(warningPopup);
	}

	IEnumerator ShowAdCoroutine(){
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}

		// The rewardable path calls the controller's ShowRewardableAd, which skips the cooldown
		// and counter gates applied in Show.
		if (rewardable) {
			UnityAdsController.Instance.ShowRewardableAd(System.String.IsNullOrEmpty (regionId) ? null : regionId);
		}else{
			UnityAdsController.Instance.Show(System.String.IsNullOrEmpty (regionId) ? null : regionId);
		}
	}

	public bool AdIsReady{
		get{
			return UnityEngine.Advertisements.Advertisement.isReady (System.String.IsNullOrEmpty (regionId) ? null : regionId);
		}
	}

}
