/*
 * Plays looping hand-gesture animations from a configured list of keyed clips, and shows four ring
 * objects only during the TapHold gesture. Clips are added to the Animation component once, when
 * it has none. Enable and disable both stop playback and reset the hand to its parent's origin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HandItemControll: MonoBehaviour {
	public Animation animationHand;
	public GameObject ringOne;
	public GameObject ringTwo;
	public GameObject ringThree;
	public GameObject ringFour;
	[SerializeField]
	public List<AnimationStateClip> animationsState;

	public HandItemControll() {
		this.animationsState = new List<AnimationStateClip>(0);
	}

	/// <summary>
	/// Unknown keys are ignored, and so is any call while IDLE or TapHold is already playing;
	/// DeactivateRings stops playback so another gesture can start.
	/// </summary>
	public void StartAnimation(string state = "IDLE") {
		if(this.animationsState.Find(p => p.key == state) == null) {
			return;
		}
		if(this.IsPlayingAnimation) {
			return;
		}
		this.LoadAnimationClips();
		this.animationHand.Play(state);
		if(state == "TapHold") {
			this.SetActiveRings = true;
		} else {
			this.SetActiveRings = false;
		}
		this.animationHand.wrapMode = WrapMode.Loop;
	}

	public bool IsPlayingAnimation {
		get {
			return this.animationHand != null && (this.animationHand.IsPlaying("IDLE") || this.animationHand.IsPlaying("TapHold"));
		}
	}

	private void OnEnable() {
		this.animationHand.Stop();
		this.transform.localPosition = Vector3.zero;
		this.animationHand.transform.localPosition = Vector3.zero;
		this.LoadAnimationClips();
	}

	private void OnDisable() {
		this.animationHand.Stop();
		this.transform.localPosition = Vector3.zero;
		this.animationHand.transform.localPosition = Vector3.zero;
		this.SetActiveRings = false;
	}

	public void DeactivateRings() {
		this.animationHand.Stop();
		this.SetActiveRings = false;
	}

	private bool SetActiveRings {
		set {
			this.ringOne.SetActive(value);
			this.ringTwo.SetActive(value);
			this.ringThree.SetActive(value);
			this.ringFour.SetActive(value);
		}
	}

	/// <summary>
	/// Each configured clip is registered under its key, the same name StartAnimation plays; if the
	/// component already has any clip, nothing is added.
	/// </summary>
	private void LoadAnimationClips() {
		if(this.animationHand == null) {
			return;
		}
		if(this.animationHand.GetClipCount() != 0) {
			return;
		}
		foreach(AnimationStateClip clip in this.animationsState) {
			this.animationHand.GetComponent<Animation>().AddClip(clip.animationClip, clip.key);
		}
	}
}
