/*
 * Shows the all-levels-completed popup, filling its label with the stars still unearned and the
 * count of unachieved achievements, and closes on the button.
 */
using UnityEngine;
using System;

public class AllGameCompletedPopup : MonoBehaviour 
{
	public UILabel todoThingsLabel;
	
	void Start()
	{
		int stars = LevelStateManager.Instance.StarsRemaining();
		
		todoThingsLabel.text = String.Format(Localization.Get("lbl_allgame_comple_gain"), stars, AchievementsManager.Instance.UnachievedAchievementAmount());
	}
	
	public void OnGreatButton()
	{
		PopupStack.Instance.ClosePopup();
	}
	
	public void OnShareButton()
	{
	}
}
