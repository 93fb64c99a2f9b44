/*
 * Plays queued strings one at a time through the "Text pop-up" animator state, writing each to
 * both combo labels. QueueText enqueues a string and starts playback only when idle. The string
 * being shown stays at the front of the queue until FinishedAnimation removes it.
 * FinishedAnimation must be called once per finished pop-up; it then plays the next string or
 * hides the animator object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimatedText : MonoBehaviour 
{
	#region PUBLIC_FIELDS
	public Animator animatorText;
	public UILabel lblCombo1;
	public UILabel lblCombo2;
	#endregion
	
	#region PROPERTIES
	private bool IsPlaying {get;set;}

	/// <summary>
	/// The first instance to wake becomes the shared instance, and any later copy destroys its own
	/// game object.
	/// </summary>
	private static AnimatedText _instance;

	public static AnimatedText Instance
	{
		get
		{
			return _instance;
		}
	}
	#endregion

	#region PRIVATE_FIELDs
	private Queue<string> showQueue = new Queue<string>();
	#endregion


	#region UNITY_METHODS
	 /// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		if (_instance ==null)
		{
			_instance = this;
		}
		else if(_instance!=this)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		IsPlaying = false;
		animatorText.gameObject.SetActive(false);
	}
	#endregion
	#region PRIVATE_METHODS
	/// <summary>
	/// Plays the next.
	/// </summary>
	private void PlayNext()
	{
		try{
			IsPlaying = true;
			animatorText.gameObject.SetActive(true);
			// Peek leaves the string queued, so FinishedAnimation's Dequeue removes exactly the
			// one now on screen.
			string playText = showQueue.Peek();
			if(playText==null)
				return;
			if (lblCombo1!=null)
				lblCombo1.text = playText;

			if (lblCombo2!=null)
                lblCombo2.text = playText;

            if (Localization.Get("lbl_well_done")== playText)
				SoundExtensions.PlayEffect( GameController.Instance.youWinEffect, true);

			// Normalized time 0 restarts the state from its start even if it is already playing.
			animatorText.Play("Text pop-up", 0, 0);
		}
		catch(System.Exception ex)
		{
			Debug.LogWarning(ex);
		}
	}
	#endregion
	#region PUBLIC_METHODS
	/// <summary>
	/// Queues the text.
	/// </summary>
	/// <param name="text">Text.</param>
	public void QueueText(string text)
	{
		showQueue.Enqueue(text);
		if (!IsPlaying)
			PlayNext();

	}

	/// <summary>
	/// Finisheds the animation.
	/// </summary>
	public void FinishedAnimation()
	{
		IsPlaying = false;
		// Dequeue throws on an empty queue, so this must follow a PlayNext that actually ran.
		showQueue.Dequeue();
		if (showQueue.Count > 0){
			PlayNext();
        }
		else{
			animatorText.gameObject.SetActive(false);
        }
	}
	#endregion
}
