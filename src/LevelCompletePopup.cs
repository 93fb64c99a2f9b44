/*
 * Reports a completed level from its definition and the player's results. It adds a step or time
 * bonus to the score, fills the labels, lights the stars whose thresholds were reached and credits
 * a clamped energy reward. InitializePopup must be called first, because the button handlers rely
 * on the stored data.
 */
using UnityEngine;
using System;

public class LevelCompletePopup : MonoBehaviour
{
    private LevelData levelData;
    private LevelData levelAchivments;

    public UILabel levelLabel;
    public UILabel resultsLabel;
    public UILabel rewardLabel;
    public UILabel addRewardLabel;

    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    public void InitializePopup(LevelData data, LevelData achivments)
    {
        levelData = data;
        levelAchivments = achivments;
        VisualizeData();
    }

    void VisualizeData()
    {
        int addScore = CountAdditionalScore();

        levelLabel.text = String.Format(Localization.Get("lbl_level"), levelData.id);
        resultsLabel.text = String.Format(Localization.Get("lbl_score"), levelAchivments.earnNPoints);
        addRewardLabel.text = String.Format(Localization.Get("lbl_additional_score"), addScore);

        int score = levelAchivments.earnNPoints + addScore;
        int stars = 0;

        // The thresholds are checked independently, so stars ends between 0 and 3. For example,
        // with thresholds of 100, 200 and 300, a score of 250 lights two stars.
        if (score >= levelData.score1)
        {
            star1.SetActive(true);
            stars++;
        }
        if (score >= levelData.score2)
        {
            star2.SetActive(true);
            stars++;
        }
        if (score >= levelData.score3)
        {
            star3.SetActive(true);
            stars++;
        }

        int energy = EnergySystem.Instance.GetReward(stars);
        // The reward is kept between zero and the level's energy value, and it is added to current
        // energy every time this runs.
        energy = Mathf.Clamp(energy, 0, levelData.energy);
        EnergySystem.Instance.currentEnergy += energy;

        rewardLabel.text = energy.ToString();
    }

    /// <summary>
    /// A step limit takes precedence over a time limit. Each unused step is worth 30 points and
    /// each unused second 15, so a 20-step limit finished in 12 steps gives (20-12)*30 = 240. Going
    /// over the limit clamps the bonus to 0.
    /// </summary>
    int CountAdditionalScore()
    {
        int addScore = 0;
        if (levelData.finishLevelUnderNSteps > 0)
        {
            addScore = Mathf.Clamp(levelData.finishLevelUnderNSteps - levelAchivments.finishLevelUnderNSteps, 0, levelData.finishLevelUnderNSteps) * 30;
        }
        else if (levelData.finishLevelUnderNSeconds > 0)
        {
            addScore = Mathf.Clamp(levelData.finishLevelUnderNSeconds - levelAchivments.finishLevelUnderNSeconds, 0, levelData.finishLevelUnderNSeconds) * 15;
        }

        return addScore;
    }

    public void OnNextLevelLoadEvent()
    {
        if (LevelManager.Instance.GetLevel(levelData.id + 1) != null)
        {
            GameController.Instance.LoadLevel(levelData.id + 1);
        }
        else
        {
            // Without a next level, the popup stays open.
            return;
        }

        PopupStack.Instance.ClosePopup();
    }

    public void OnMenuLoadEvent()
    {
        GameController.Instance.RemoveBlocker();
        PopupStack.Instance.ClosePopup();
        MainViewManager.Instance.OnLevelsViewEvent();
    }
}
