/*
 * Relays FinishAnim calls to the AnimatedText script's FinishedAnimation.
 */
using UnityEngine;

public class TextAnimatorHandler : MonoBehaviour {
  public AnimatedText queueAnimationScript;

  public void FinishAnim()
  {
    queueAnimationScript.FinishedAnimation();
  }
}
