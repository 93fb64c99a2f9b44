/*
 * Runs the in-level pause popup. InitializePopup fills the level and energy labels and stores both
 * data objects. The sound buttons flip music or effects, and each check object is shown while its
 * sound is off. The other handlers open a quit popup on top of this one, resume play, or reload
 * the same level, and restart and quit both rely on the data that InitializePopup stored.
 */
using UnityEngine;

public class PauseLevelPopup : MonoBehaviour {

	public UILabel levelLabel;
	public UILabel energyLabel;
	
	public GameObject endLevelPopup;
	
	public LevelData levelData;
	public LevelData levelAchivments;
	public AnaliticsEventTrigger analiticsEvent;

	public GameObject checkMusic;
	public GameObject checkEffects;

	

	/// <summary>
	/// The check marks are refreshed each time the popup becomes active, so they match sound
	/// changes made elsewhere.
	/// </summary>
	public void OnEnable(){
		checkMusic.SetActive(!SoundExtensions.IsMusicOn);
		checkEffects.SetActive(!SoundExtensions.IsEffectsOn);
	}
	
	public void InitializePopup(LevelData data, LevelData achivments) {

		levelData = data;
		// The localized "lbl_level" text serves as a format pattern, with the level id as its only
		// argument.
		levelLabel.text = string.Format(Localization.Get("lbl_level"), data.id);
		energyLabel.text = data.energy.ToString();
		
		levelData = data;
		levelAchivments = achivments;
	}
	//===================================================
	public void OnMusicEvent(){
	
		
		// Passing the inverted music state makes each click a toggle; the check mark then reads
		// the state back from SoundExtensions.
		MusicController.Instance.On(!SoundExtensions.IsMusicOn);
		
		checkMusic.SetActive(!SoundExtensions.IsMusicOn);
		
	}
	//===================================================
	public void OnEffectEvent(){
		SoundExtensions.IsEffectsOn = !SoundExtensions.IsEffectsOn;
		checkEffects.SetActive(!SoundExtensions.IsEffectsOn);
	}
	//===================================================
	public void OnEndLevelEvent(){
		
		// The quit popup is created as a sibling under this popup's parent, given this popup and
		// both data objects, and only then pushed on the stack.
		GameObject popUp = NGUITools.AddChild(gameObject.transform.parent.gameObject, endLevelPopup);
		QuitLevelPopup qPopup = popUp.GetComponent<QuitLevelPopup>();
		
		qPopup.InitializePopup(this, levelData, levelAchivments);

		PopupStack.Instance.OpenPopup(popUp);
		

	}
	//===================================================
	public void OnContinueEvent(){
		
		// Closes the top popup and restarts the timer, then calls CheckBurn for every level except
		// ids 1 and 2.
		PopupStack.Instance.ClosePopup();
		
		GameController.Instance.StartTimer();

			if(GameController.Instance.levelData.id != 1 && GameController.Instance.levelData.id != 2){
				GameController.Instance.CheckBurn();
			}
		
		
		
	}
	//==============================================
	public void OnRestartEvent() {
		// Restart is refused if paying this level's energy would go below zero; with 3 energy and
		// a cost of 5, only the refill popup opens.
		if(EnergySystem.Instance.currentEnergy - levelData.energy < 0){
			EnergySystem.Instance.ShowRefillPopup();
			return; 
		}
		GameController.Instance.InitializeAnaliticsData();
		analiticsEvent.TriggerEvent();
		PopupStack.Instance.ClosePopup();
		TutorialController.Instance.OnCloseTutorial();
		Board.Instance.HideHand();
		GameController.Instance.RemoveBlocker();
		GameController.Instance.LoadLevel(levelData.id);
	}
	
	public void OnInfoClick() {
		// Ignored while a TutorialPopup is open.
		if (PopupStack.Instance.IsPopupOpen<TutorialPopup>()) return;
		MainViewManager.Instance.OnInfoViewEventFromGame();
	}
}
