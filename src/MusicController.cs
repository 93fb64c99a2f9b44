/*
 * Plays the menu music while the music switch is on and the button click sounds while the effects
 * switch is on (both switches live in SoundExtensions' PlayerPrefs keys).
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
    public AudioSource music;
    public AudioSource buttonSound;
    public AudioSource lockedButtonSound;

    private static MusicController _instance;
    public static MusicController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(MusicController)) as MusicController;
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        music.PlayMusic();
    }

    // Saves the music switch at once, then starts or stops the music to match.
    public void On(bool on)
    {
        SoundExtensions.IsMusicOn = on;
        music.PlayMusic();
    }

    // ok: the click was accepted (e.g. an open level node); otherwise the refusal sound plays.
    public void ButtonSoundPlay(bool ok = true)
    {
        (ok ? buttonSound : lockedButtonSound).PlayEffect(true);
    }
}
