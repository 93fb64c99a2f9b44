/*
 * Confirmation popup for leaving a level: InitializePopup stores the level's targets and progress,
 * then OnContinueEvent returns to play and OnEndLevelEvent ends the level as failed.
 */
using UnityEngine;

public class QuitLevelPopup : MonoBehaviour
{
	PauseLevelPopup prevPopup;
	LevelData levelData;
	LevelData levelAchivments;

	public void InitializePopup(PauseLevelPopup prev,LevelData levelDat,LevelData curLevelAchivments)
	{
		this.prevPopup = prev;
		this.levelData = levelDat;
		this.levelAchivments = curLevelAchivments;
	}

	public void OnEndLevelEvent ()
	{
		GameController.Instance.InitializeAnaliticsData ();

		GameController.Instance.RemoveBlocker ();
		PopupStack.Instance.ClosePopup ();

		// ClosePopup runs twice here but once in OnContinueEvent, so ending the level removes one
		// more popup from the stack before the failed view opens.
		PopupStack.Instance.ClosePopup ();

		MainViewManager.Instance.OnLevelFailedViewEvent (levelData, levelAchivments);
		Board.Instance.HideHand ();
		TutorialController.Instance.OnCloseTutorial ();
	}

	public void OnContinueEvent()
	{
		PopupStack.Instance.ClosePopup ();
		GameController.Instance.RemoveBlocker ();
	}
}
