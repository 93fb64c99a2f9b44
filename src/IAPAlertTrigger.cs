/*
 * Shows the IAP alert once when the component starts, but only if in-app purchases are enabled in
 * GameSettings. A PlayerPrefs flag records that it was shown, and ClearHistory deletes the flag.
 */
using UnityEngine;

public class IAPAlertTrigger : MonoBehaviour
{
	const string _iapAlertShowKey = "IAPAlertShown";
	public bool allowShowAlllertMessage = false;

	void Start ()
	{
		if (!PlayerPrefs.HasKey(_iapAlertShowKey) && GameSettings.showInAppPurchases)
		{
			NativePluginManager.ShowAlert(
				"IAPAlert",
				Localization.Get("iap_alert_title"),
				Localization.Get("iap_alert_message"),
				Localization.Get("iap_alert_positive_button"),
				null,
				null,
				true);

			// Saving right away keeps the flag through a restart, so later starts skip the alert.
			PlayerPrefs.SetInt(_iapAlertShowKey, 1);
			PlayerPrefs.Save();
		}
    }

	public static void ClearHistory()
	{
		PlayerPrefs.DeleteKey(_iapAlertShowKey);
		PlayerPrefs.Save();
	}

}
