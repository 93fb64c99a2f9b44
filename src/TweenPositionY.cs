/*
 * A tween of the local y position alone, so another tween may move x at the same time (a tile's
 * objects container; Tile asks whether one is running).
 */
using UnityEngine;

public class TweenPositionY : UITweener
{
    public float from;
    public float to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Vector3 position = transform.localPosition;
        position.y = from * (1f - factor) + to * factor;
        transform.localPosition = position;
    }
}
