/*
 * Shows the account-connected popup. On first view, tracked by the "loginPopupWasSeen" PlayerPrefs
 * flag, it adds the login reward to energy and shows reward texts. Later views hide the energy
 * icon and show repeat texts.
 */
using UnityEngine;

public class LoginCompletePopup : MonoBehaviour
{
	public UILabel energyLabel;

	public UILabel textLabel1;

	public UILabel textLabel2;

	public GameObject energy;

	private void Start()
	{
		if (PlayerPrefs.GetInt("loginPopupWasSeen", 0) == 0)
		{
			EnergySystem.Instance.currentEnergy += GameSettings.facebookLoginRewardInBozons;
			textLabel1.text = string.Format(Localization.Get("lbl_connected_reward1"), GameSettings.facebookLoginRewardInBozons);
			textLabel2.text = Localization.Get("lbl_connected_reward2");
			energyLabel.text = string.Format("+{0}", GameSettings.facebookLoginRewardInBozons);
			// The flag is saved straight away so the reward is granted only once.
			PlayerPrefs.SetInt("loginPopupWasSeen", 1);
			PlayerPrefs.Save();
		}
		else
		{
			energy.SetActive(false);
			textLabel1.text = Localization.Get("lbl_connected_repeat1");
			textLabel2.text = Localization.Get("lbl_connected_repeat2");
		}
	}

	public void OnCloseEvent()
	{
		// Closes only when this popup is on top of the stack.
		if (PopupStack.CurrentPopup == base.gameObject)
		{
			PopupStack.Instance.ClosePopup();
		}
	}

	private void OnEnable()
	{
		Messenger.AddListener("ClosePopupManual", OnCloseEvent);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("ClosePopupManual", OnCloseEvent);
	}
}
