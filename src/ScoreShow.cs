/*
 * Keeps a label showing earned points over the level's point target while enabled, redrawn on
 * every RefreshHUD. A target of 0 shows as ∞, so 120 points read "120/∞", or "120/500" with a
 * target of 500.
 */
using UnityEngine;

public class ScoreShow : MonoBehaviour
{
    void OnEnable()
    {
        GameController.RefreshHUD += this.OnRefreshHUD;
    }

    void OnDisable()
    {
        GameController.RefreshHUD -= this.OnRefreshHUD;
    }
            
    void OnRefreshHUD()
    {
        string scoreText = string.Empty + GameController.Instance.currentLevelAchievments.earnNPoints + "/";

        if (GameController.Instance.levelData.earnNPoints == 0)
        {
            scoreText += "∞";
        }
        else
        {
            scoreText += GameController.Instance.levelData.earnNPoints;
        }

        GetComponent<UILabel>().text = scoreText;
    }
}
