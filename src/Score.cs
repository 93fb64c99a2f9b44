/*
 * Shows a score popup with optional text above a tile. ShowScore records a world position, then a
 * coroutine moves the label's parent under a shared panel, fills the labels, plays "ScoreAnim" and
 * waits one clip length. Afterwards it clears the labels and moves the container back under the
 * tile. The animated flag is the shared state: while it is set, another ShowScore call restarts
 * the clip and stores new texts instead of starting a second coroutine. OnDisable resets the same
 * visuals if a popup was showing.
 */
using System.Collections;
using UnityEngine;
using System.Timers;


public class Score : MonoBehaviour
{
    public UILabel scoreLabel;
    public UILabel textLabel;
    public Animation scoreAnimation;
    private Vector3 oldPosition;
    private Transform oldParent;
    /// <summary>
    /// True while a popup is playing; ShowScore clears it to make the running coroutine loop once
    /// more.
    /// </summary>
    private bool animated = false;
    public GameObject background;
    private string textScore;
    private string textText;
    private Transform tileTransform;
    private IEnumerator animationPlay;

    private void OnDisable()
    {
        if (animationPlay != null)
            StopCoroutine(animationPlay);
        if (animated) {
            scoreLabel.text = string.Empty;
            textLabel.text = string.Empty;
            background.SetActive(false);
            scoreLabel.transform.parent.localPosition = Vector3.zero;
            animated = false;
        }
    }

    public void ShowScore(Tile tile, string score, string text, bool player)
    {
        if (scoreLabel == null)
            return;        
        tileTransform = tile.transform;
        // A popup is already running, so this restarts the clip and leaves the new texts in
        // textScore and textText for the loop to pick up.
        if (animated) {
            animated = false;            
            scoreAnimation.PlayQueued("ScoreAnim", QueueMode.PlayNow);
            textScore = score;
            textText = text;
        } else {
            if (player) {
                // For player tiles the tile is raised 200 local units just long enough to read its
                // world position, then lowered again, so the popup appears above it.
                tileTransform.localPosition += new Vector3(0, 200, 0);
                oldPosition = new Vector3(tileTransform.position.x, tileTransform.position.y, 0);
                tileTransform.localPosition -= new Vector3(0, 200, 0);
            } else {
                oldPosition = new Vector3(tileTransform.position.x, tileTransform.position.y, 0);
            }
            ShowScore(score, text);
        }
    }

    private void ShowScore(string score, string text)
    {
        StartCoroutine(animationPlay = AnimationPlay(score, text));
    }

    IEnumerator AnimationPlay(string score = "", string text = "")
    {
        // The container leaves the tile for the duration and returns under tileTransform at the end.
        scoreLabel.transform.parent.parent = GameController.Instance.transferingPanel.transform;
        scoreLabel.depth = 20;
        scoreLabel.transform.parent.position = oldPosition;
        scoreLabel.text = textScore = score;
        scoreLabel.ParentHasChanged();
        background.SetActive(true);
        if (!string.IsNullOrEmpty(text))
        {
            textLabel.text = text;
            textLabel.depth = 23;
            textLabel.ParentHasChanged();
        }
        scoreAnimation.PlayQueued("ScoreAnim", QueueMode.PlayNow);
        // Runs once, and again for each repeat ShowScore during the wait: for example, a second
        // call at mid-clip sets animated false, so after the wait the loop shows the new score and
        // waits a full clip length again.
        while (!animated)
        {
            animated = true;
            scoreLabel.transform.parent.position = oldPosition;
            scoreLabel.text = textScore;
            textLabel.text = text;
            // textText is only set by a repeat call and is cleared after use, so it overrides the
            // text once.
            if (!string.IsNullOrEmpty(textText)) {
                textLabel.text = textText;
                textText = null;
            }
            yield return new WaitForSeconds(scoreAnimation.clip.length);
        }
        scoreLabel.text = string.Empty;
        textLabel.text = string.Empty;
        // If the tile is gone, the container stays under the panel.
        if (tileTransform != null)
            scoreLabel.transform.parent.parent = tileTransform;
        background.SetActive(false);
        scoreLabel.transform.parent.localPosition = Vector3.zero;
        animated = false;
    }
}
