/*
 * Shows burned lines as achieved/target whenever the HUD refresh fires, with a target of 0 shown
 * as ∞, e.g. "3/∞".
 */
using UnityEngine;

public class BurnedShow : MonoBehaviour 
{
	public UILabel label;

	void OnEnable () 
	{
		GameController.RefreshHUD += OnRefreshHUD;
	}
	void OnDisable()
	{
		GameController.RefreshHUD -= OnRefreshHUD;
	}

	void OnRefreshHUD()
	{
		label.text = string.Format ("{0}/{1}", GameController.Instance.currentLevelAchievments.burnNLines, GameController.Instance.levelData.burnNLines == 0 ? "∞" : GameController.Instance.levelData.burnNLines.ToString());
	}
}
