/*
 * Configures a tween at start to pulse a circle texture between normal size and toScale in
 * ping-pong, ignoring time scale. Callers can toggle the pulse or resize the circle.
 */
using UnityEngine;

public class CircleTutorialController : MonoBehaviour {

    private Vector3 fromScale = new Vector3(1.0f, 1.0f, 1.0f);
    public Vector3 toScale = new Vector3(1.2f, 1.2f, 1.2f);
    public float duration = 0.45f;

    public TweenScale currentTweenScale;
    public UITexture circleTexture;
        
    void Start () 
    {
        currentTweenScale.from = fromScale;
        currentTweenScale.to = toScale;
        currentTweenScale.duration = duration;
        currentTweenScale.style = UITweener.Style.PingPong;
        currentTweenScale.ignoreTimeScale = true;
        ActivateTweenScale();
    }

    public void ActivateTweenScale()
    {
        currentTweenScale.enabled = true;
    }

    public void DiactivateTweenScale()
    {
        currentTweenScale.enabled = false;
    }

    public void SetSizeCircle(int radius)
    {
        // Width and height both take the given value, keeping the texture square; an unchanged
        // height returns early.
        if (circleTexture.height == radius)
            return;

        circleTexture.height = radius;
        circleTexture.width = radius;
    }
}
