/*
 * Keeps the effects and music switches in PlayerPrefs as 1 or 0, reads a missing key as on and
 * saves on every change. The AudioSource helpers read these switches on each call.
 */
using UnityEngine;

public static class SoundExtensions {
    public static bool IsEffectsOn {
        get {
            // Any stored value other than 1 reads as off.
            return PlayerPrefs.GetInt("EffectsOn", 1) == 1;
        }
        set {
            if (value) {
                PlayerPrefs.SetInt("EffectsOn", 1);
            } else {
                PlayerPrefs.SetInt("EffectsOn", 0);
            }
            PlayerPrefs.Save();
        }
    }

    public static bool IsMusicOn {
        get {
            return PlayerPrefs.GetInt("MusicOn", 1) == 1;
        }
        set {
            if (value) {
                PlayerPrefs.SetInt("MusicOn", 1);
            } else {
                PlayerPrefs.SetInt("MusicOn", 0);
            }
            PlayerPrefs.Save();
        }
    }

    public static void PlayEffect(this AudioSource sound, bool play = true) {
        // With effects off even a stop request is ignored, so a sound that is already playing
        // keeps going.
        if (IsEffectsOn && sound != null) {
            if (play) {
                sound.Play();
            } else {
                sound.Stop();
            }
        }
    }

    public static void PlayMusic(this AudioSource music) {
        if (IsMusicOn && music != null) {
            music.Play();
        } else if(music != null) {
            music.Stop();
        }
    }
}
