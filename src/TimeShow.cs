/*
 * Shows the remaining level time as mm:ss on each HUD refresh.
 */
using UnityEngine;
// time in level

public class TimeShow : MonoBehaviour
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
    // Time limit minus elapsed time, floored at 0: 90 minus 25 gives 65 seconds, shown as 01:05.
    System.TimeSpan ts = System.TimeSpan.FromSeconds(Mathf.Max(0, GameController.Instance.levelData.finishLevelUnderNSeconds - GameController.Instance.currentLevelAchievments.finishLevelUnderNSeconds));
    label.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
  }

}
