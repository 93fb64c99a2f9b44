/*
 * While enabled, sets this object's UILabel to "Level : " plus the number sent by GameController's
 * LevelLoadCallback.
 */
using UnityEngine;

public class LevelShow: MonoBehaviour {
	private void OnEnable() {
		GameController.LevelLoadCallback += new Callback<int>(this.OnLevelLableUpdate);
	}

	private void OnDisable() {
		GameController.LevelLoadCallback -= new Callback<int>(this.OnLevelLableUpdate);
	}

	private void OnLevelLableUpdate(int level) {
		this.GetComponent<UILabel>().text = "Level : " + level;
	}
}
