/*
 * Keeps a label showing moves left, the step limit minus steps made and never below zero,
 * refreshed on each RefreshHUD event.
 */
using UnityEngine;

public class MovesShow : MonoBehaviour 
{
	public UILabel label;
	
	void OnEnable()
	{
		GameController.RefreshHUD += OnRefreshHUD;
	}
	
	void OnDisable()
	{
		GameController.RefreshHUD -= OnRefreshHUD;
	}
	
	void OnRefreshHUD()
	{
		label.text = Mathf.Max(0, GameController.Instance.levelData.makeNSteps - GameController.Instance.currentLevelAchievments.makeNSteps).ToString();
	}
}
