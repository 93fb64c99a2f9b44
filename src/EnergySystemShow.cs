/*
 * Shows the player's energy as current/max and, while energy is restoring, the time left until the
 * next restore as mm:ss. It subscribes to EnergySystem's energy and restore-timer events and to
 * the ChoseNewCharacter message only while enabled. It redraws everything from EnergySystem's
 * current state on enable, on resume from pause and on character change, and the timer events keep
 * the labels current between those redraws.
 */
using UnityEngine;

public class EnergySystemShow: MonoBehaviour {
	public UILabel timeLabel;
	public UILabel moreInLabel;
	public UILabel energyLabel;
	public GameObject energyRefillPopup;
	public bool updateLabelWithLocalization;
	private string timeText;

	public EnergySystemShow() {
		this.timeText = string.Empty;
	}

	/// <summary>
	/// Subscription is skipped when no EnergySystem exists, but RefreshEnergyTimer itself assumes
	/// Instance is set.
	/// </summary>
	private void OnEnable() {
		if(EnergySystem.Instance == null) {
			return;
		}
		EnergySystem.Instance.energyChangedEvent += this.OnEnergyChangedEvent;
		EnergySystem.Instance.restoreTimerChangedEvent += this.OnTimeChangedEvent;
		Messenger.AddListener<PlayerCharacter>("ChoseNewCharacter", this.RefreshEnergyTimer);
		this.RefreshEnergyTimer();
	}

	private void OnDisable() {
		if(EnergySystem.Instance == null) {
			return;
		}
		EnergySystem.Instance.energyChangedEvent -= this.OnEnergyChangedEvent;
		EnergySystem.Instance.restoreTimerChangedEvent -= this.OnTimeChangedEvent;
		Messenger.RemoveListener<PlayerCharacter>("ChoseNewCharacter", this.RefreshEnergyTimer);
	}

	private void OnApplicationPause(bool pauseStatus) {
		if(!pauseStatus) {
			this.RefreshEnergyTimer();
		}
	}

	/// <summary>
	/// RestoreTimer counts up toward restoreDelay, so the remaining time is their difference: with
	/// restoreDelay 300 and a timer of 55, 245 seconds remain and minutes is 245 / 60 = 4, padded
	/// to "04". A timer of 0 means nothing is restoring, and the time text is cleared.
	/// </summary>
	private void RefreshEnergyTimer() {
		if(EnergySystem.Instance.RestoreTimer != 0) {
			this.timeText = string.Empty;
			int secondsLeft = EnergySystem.restoreDelay - EnergySystem.Instance.RestoreTimer;
			int seconds = IntegerExtensions.Repeat(secondsLeft, 60);
			int minutes = secondsLeft / 60;
			string minutesText = (minutes < 10? "0" + minutes : minutes.ToString());
			this.timeText = string.Format("{0}:{1}", minutesText, (seconds < 10? "0" + seconds : seconds.ToString()));
			if(this.moreInLabel != null && !string.IsNullOrEmpty(this.timeText)) {
				if(!this.moreInLabel.gameObject.activeSelf) {
					this.moreInLabel.gameObject.SetActive(true);
				}
				// Here lbl_more_in is used as a format string that takes the time at {0}.
				this.moreInLabel.text = string.Format(Localization.Get("lbl_more_in"), this.timeText);
			}
		} else {
			this.timeLabel.text = string.Empty;
			if(this.moreInLabel != null) {
				this.moreInLabel.text = string.Empty;
			}
		}
		this.energyLabel.text = string.Format("{0}/{1}", EnergySystem.Instance.currentEnergy, EnergySystem.GetMaxEnergy());
	}

	/// <summary>
	/// Adapter so the ChoseNewCharacter message, which passes a PlayerCharacter, can trigger the
	/// parameterless redraw.
	/// </summary>
	private void RefreshEnergyTimer(PlayerCharacter playerCharacter) {
		this.RefreshEnergyTimer();
	}

	private void OnTimeChangedEvent(int amount) {
		this.timeText = string.Empty;
		if(amount == 0) {
			this.timeLabel.text = string.Empty;
			if(this.moreInLabel != null) {
				this.moreInLabel.text = string.Empty;
			}
			return;
		}
		amount = EnergySystem.restoreDelay - amount;
		int seconds = IntegerExtensions.Repeat(amount, 60);
		int minutes = amount / 60;
		string minutesText = (minutes < 10? "0" + minutes : minutes.ToString());
		this.timeText = string.Format("{0}:{1}", minutesText, (seconds < 10? "0" + seconds : seconds.ToString()));
		// With updateLabelWithLocalization set, the time goes into moreInLabel after the
		// lbl_more_in text and a space; otherwise only timeLabel gets the bare time.
		if(this.updateLabelWithLocalization) {
			if(this.moreInLabel != null && !string.IsNullOrEmpty(this.timeText)) {
				if(!this.moreInLabel.gameObject.activeSelf) {
					this.moreInLabel.gameObject.SetActive(true);
				}
				this.moreInLabel.text = Localization.Get("lbl_more_in") + " " + this.timeText;
			}
		} else {
			this.timeLabel.text = this.timeText;
		}
	}

	private void OnEnergyChangedEvent(int amount) {
		this.energyLabel.text = string.Format("{0}/{1}", amount, EnergySystem.GetMaxEnergy());
	}

	public void OnAddEnergyEvent() {
		if(this.energyRefillPopup != null) {
			PopupStack.Instance.OpenPopup(NGUITools.AddChild(this.gameObject.transform.parent.parent.gameObject, this.energyRefillPopup), null);
		}
	}
}
