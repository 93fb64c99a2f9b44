/*
 * End-of-level result popup. InitializePopup stores the level id, the outcome, the level's targets
 * and the player's achieved values, then fills the labels and stars at once. The message reads
 * Completed only if the level was completed and the score reached score1. The buttons reload the
 * same level, return to the level list, or load the next level, closing the popup.
 */
using UnityEngine;

public class SimpleMessage: MonoBehaviour
{
  private int id;
  private bool levelCompleated;
  // main
  private LevelData levelData;
  // achivment
  private LevelData levelAchivments;

  private bool availableNextButton;

  public UILabel levelLabel;

  public UILabel messageLabel;

  public UILabel resultlabel;

  public GameObject nextButton;

  public GameObject star1;

  public GameObject star2;

  public GameObject star3;

  public void InitializePopup(int level, bool compleated, LevelData data, LevelData achivments, bool availableNextLevel) {
    id = level;
    levelCompleated = compleated;

    levelData = data;
    levelAchivments = achivments;

    availableNextButton = availableNextLevel;

    VisualizeData();
  }

  private void VisualizeData() {
    // change level label
    levelLabel.text = "Level " + id;
    // set message
    messageLabel.text = (levelCompleated && levelAchivments.earnNPoints >= levelData.score1) ? "Completed" : "Failed";
    // button processing
    if (!availableNextButton) {
      // Hide gameobject
      nextButton.SetActive(false);
    }

    // set result information
    resultlabel.text = "Score:   " + levelAchivments.earnNPoints + "\n" +
      "Lines:   " + levelAchivments.burnNLines;

    // Check is for achive stars
    if (levelCompleated) {
      // Green star
      if (levelAchivments.earnNPoints >= levelData.score1) {
        star1.SetActive(true);
      }
      // Blue star
      if (levelAchivments.earnNPoints >= levelData.score2) {
        star2.SetActive(true);
      }
      // Yllow star
      if (levelAchivments.earnNPoints >= levelData.score3) {
        star3.SetActive(true);
      }
    }
  }

  public void OnReloadEvent()
  {
    PopupStack.Instance.ClosePopup();
    GameController.Instance.LoadLevel(id);
  }

  public void OnMenuLoadEvent()
  {
    PopupStack.Instance.ClosePopup();
    MainViewManager.Instance.OnLevelsViewEvent();
  }

  public void OnNextLevelLoadEvent()
  {
    // If no level exists for the next id, nothing loads and the popup stays open.
    if (LevelManager.Instance.GetLevel(id + 1) != null)
    {
      GameController.Instance.LoadLevel(id + 1);
    }
    else
    {
      return;
    }
    PopupStack.Instance.ClosePopup();
  }
}
