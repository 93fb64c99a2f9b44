/*
 * A tween of the local x position alone, so another tween may move y at the same time (a tile's
 * objects container; Tile asks whether one is running).
 */
using UnityEngine;

public class TweenPositionX : UITweener
{
    public float from;
    public float to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Vector3 position = transform.localPosition;
        position.x = from * (1f - factor) + to * factor;
        transform.localPosition = position;
    }
}
