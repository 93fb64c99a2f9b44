/*
 * Animates a score label. GoTickAnimation counts up from zero to a score over roughly the given
 * time. GoContinueAnimation queues more points, which start counting from the current score only
 * once no count is running, and a finished count drains the queue through PlayNextTick.
 * GoScaleAnimation instead pulses the label's parent and jumps straight to the new total. A
 * LevelLoaded message, or disabling, stops both coroutines and resets the display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreTicks : MonoBehaviour
{
    public UILabel tickObject;
    public UITable table;
    /// <summary>
    /// Run at the end of each count and each scale animation, and cleared on level load and on
    /// disable.
    /// </summary>
    public List<EventDelegate> onFinishTick = new List<EventDelegate>();
    public bool scaleVoid = false;

    private int curScore = 0;
    private int addScore = 0;
    private float tickTime = 0;
    private bool isScaling = false;
    private IEnumerator tick;
    private IEnumerator scale;

    #region UNITY_METHODS

    void OnEnable()
    {
        Messenger.AddListener<int>("LevelLoaded", ClearData);
        isScaling = false;
    }

    private void ClearData(int level)
    {
        if (tick != null)
        {
            StopCoroutine(tick);
        }
        if (scale != null)
        {
            StopCoroutine(scale);
        }
        tick = null;
        onFinishTick.Clear();
        curScore = 0;
        addScore = 0;
        tickTime = 0;
        tickObject.transform.parent.localScale = Vector3.one;
        tickObject.text = "0";
        isScaling = false;
    }

    #endregion

    #region PUBLIC_METHOD

    public void GoTickAnimation(int score, float time)
    {
        // Each frame's step is the score times this frame's share of the time, with a minimum of
        // 1. With deltaTime 0.02, time 1 and score 500, it moves 10 per frame for about 50 frames.
        StartCoroutine(tick = StartTickAnimation(0, score, Mathf.Clamp((int)(Time.deltaTime / time * score), 1, score)));
    }

    public void GoContinueAnimation(int currentScore, int score, float time)
    {
        // Points and the latest duration build up even while a count runs. PlayNextTick then
        // returns early, and the end of that count replays them.
        addScore += score;
        tickTime = time;
        PlayNextTick(currentScore);
    }

    private void PlayNextTick(int currentScore)
    {
        if (addScore == 0 || tick != null)
        {
            return;
        }

        curScore = currentScore;
        // Counts from the score passed in rather than from the label text. addScore is zeroed
        // after the count starts, so calls made later queue new points.
        StartCoroutine(tick = StartTickAnimation(curScore, curScore + addScore, Mathf.Clamp((int)(Time.deltaTime / tickTime * addScore), 1, addScore)));
        addScore = 0;
    }

    public void GoScaleAnimation(int currentScore, int score)
    {
        StartCoroutine(scale = StartScaleAnimation(currentScore, score));
    }

    #endregion

    #region COROUTINES

    private IEnumerator StartTickAnimation(int i = 0, int score = 0, int delta = 1)
    {
        while (i < score)
        {
            yield return null;
            i += delta;
            // The clamp stops the last step from overshooting: 495 plus a step of 10 shows 500.
            i = Mathf.Clamp(i, 0, score);
            // A change in digit count, such as 95 to 105, changes the label width, so the table is
            // laid out again.
            if (tickObject.text.Length != i.ToString().Length && table != null)
            {
                table.Reposition();
            }
            tickObject.text = i.ToString();
        }
        // tick must be null before PlayNextTick is called, or its guard would refuse to start the
        // queued count.
        tick = null;
        EventDelegate.Execute(onFinishTick);
        if (scaleVoid && !isScaling)
        {
            StartCoroutine(StartVoidScaleAnimation());
        }
        PlayNextTick(score);
    }

    private IEnumerator StartVoidScaleAnimation()
    {
        isScaling = true;
        // Grows at 2 units per second (0.1 × 20) up to 1.2 and then shrinks back, taking about 0.1
        // s each way. isScaling keeps a second pulse from starting while one is running.
        while (tickObject.transform.parent.localScale.x < 1.2f)
        {
            yield return null;
            tickObject.transform.parent.localScale += Vector3.one * 0.1f * Time.deltaTime * 20;
        }
        while (tickObject.transform.parent.localScale.x > 1.0f)
        {
            yield return null;
            tickObject.transform.parent.localScale -= Vector3.one * 0.1f * Time.deltaTime * 20;
        }
        isScaling = false;
    }

    private IEnumerator StartScaleAnimation(int currentScore = 0, int score = 0)
    {
        if (score != 0)
        {
            while (tickObject.transform.parent.localScale.x < 1.4f)
            {
                yield return null;
                tickObject.transform.parent.localScale = tickObject.transform.parent.localScale + Vector3.one * 0.1f * Time.deltaTime * 20;
            }
        }
        // The text jumps to the sum at the peak of the pulse. With a score of 0 there is no
        // growth, and the text is set at once.
        tickObject.text = (currentScore + score).ToString();
        while (tickObject.transform.parent.localScale.x > 1)
        {
            yield return null;
            tickObject.transform.parent.localScale = tickObject.transform.parent.localScale - Vector3.one * 0.1f * Time.deltaTime * 20;
        }
        tickObject.transform.parent.localScale = Vector3.one;

        EventDelegate.Execute(onFinishTick);
    }

    #endregion

    void OnDisable()
    {
        Messenger.RemoveListener<int>("LevelLoaded", ClearData);
        if (tick != null)
        {
            StopCoroutine(tick);
        }
        if (scale != null)
        {
            StopCoroutine(scale);
        }
        tick = null;
        onFinishTick.Clear();

        tickObject.transform.parent.localScale = Vector3.one;
        isScaling = false;
    }
}
