/*
 * Serializable pairing of a string key with an AnimationClip.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationStateClip {
	public string key;
	public AnimationClip animationClip;
}
