/*
 * Self-destroying hint: after one second it fades label, background and border to zero alpha over
 * the time left, then destroys itself at delayCloseTime.
 */
using UnityEngine;

public class HintPopup : MonoBehaviour 
{
	public UILabel messageLabel;
	public GameObject background;
	public GameObject border;
	
	public string Message
	{
		set { messageLabel.text = value; }
		get { return messageLabel.text; }
	}
	
	public float delayCloseTime = 3f;
	
	float curTime = 0;
	
	bool tweenStarted = false;
	
	void Update()
	{	
		curTime += Time.deltaTime;
		
		if (curTime >= delayCloseTime)
			Destroy(gameObject);
		
		if (!tweenStarted && curTime > 1f)
		{
			// The duration is the time left, e.g. 3 minus 1.02 gives about 1.98 seconds.
			TweenAlpha.Begin(messageLabel.gameObject, delayCloseTime - curTime, 0f);
			TweenAlpha.Begin(background, delayCloseTime - curTime, 0f);
			TweenAlpha.Begin(border, delayCloseTime - curTime, 0f);
			tweenStarted = true;
		}
	}
}
