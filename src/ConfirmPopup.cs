/*
 * Configurable confirm dialog: callers set title, body text, button captions and an optional
 * countdown Lifetime. The button handlers close the popup and invoke onChoice1 or onCancel, in one
 * of two orders. Update counts down in real time, so the countdown keeps running when the time
 * scale is zero. It renders the time in one of three formats and, on reaching zero, calls the
 * timeout callback or falls back to cancel. Set LocalizeTexts before title and text, because those
 * setters read it when they are assigned.
 */
using UnityEngine;
using System;

public class ConfirmPopup : Popup
{
    public UILabel lblTitle;
    public UILabel lblText;
	public UILabel timer;
	public UISprite timerSprite;
	
	public TimerType timerType = TimerType.Digital;
	
	public string timerText;

	public GameObject buttonCancelIcon;
	public GameObject buttonCancelText;
	public GameObject buttonYesIcon;
	public GameObject buttonYesText;
	
    private float prevTime;
    private float lifetime;
    private float maxLifetime;
	
	private bool _localizeTexts = true;

    /// <summary>
    /// Setting Lifetime starts a new countdown: the value also becomes the full duration used for
    /// the fill fraction, and the reference time resets so time already elapsed isn't subtracted.
    /// </summary>
    public float Lifetime
    {
        get
        {
            return lifetime;
        }

        set
        {
            lifetime = value;
            maxLifetime = lifetime;
            prevTime = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// A null or empty caption shows the icon variant of the Yes button and hides the text variant;
    /// any other caption is treated as a localization key and is localized whatever LocalizeTexts
    /// says.
    /// </summary>
    public string txtYes
    {
        get
        {
            if (buttonYesText != null)
            {
                    return buttonYesText.GetComponentInChildren<UILabel>().text;
            }

            return null;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
				if (buttonYesIcon != null)
					buttonYesIcon.SetActive(true);
				
                if (buttonYesText != null)
                    buttonYesText.SetActive(false);
            }
            else
            {
				if (buttonYesIcon != null)
					buttonYesIcon.SetActive(false);
				
                if (buttonYesText != null)
                {
                    buttonYesText.SetActive(true);
                        buttonYesText.GetComponentInChildren<UILabel>().text = Localization.Get(value);
                }
            }
        }
    }

    /// <summary>
    /// Same icon-or-text switch as txtYes, applied to the Cancel button.
    /// </summary>
    public string txtCancel
    {
        get
        {
            if (buttonCancelText != null)
            {
                    return buttonCancelText.GetComponentInChildren<UILabel>().text;
            }

            return null;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
				if (buttonCancelIcon != null)
					buttonCancelIcon.SetActive(true);
				
                if (buttonCancelText != null)
                    buttonCancelText.SetActive(false);
            }
            else
            {
				if (buttonCancelIcon != null)
					buttonCancelIcon.SetActive(false);
				
                if (buttonCancelText != null)
                {
                    buttonCancelText.SetActive(true);
                        buttonCancelText.GetComponentInChildren<UILabel>().text = Localization.Get(value);
                }
            }
        }
    }

    /// <summary>
    /// An empty value disables the label rather than clearing it; a later non-empty value sets the
    /// text but does not re-enable the label.
    /// </summary>
    public string title
    {
        get
        {
            if (lblTitle != null)
                return lblTitle.text;

            return null;
        }
        set
        {
            if (lblTitle != null)
            {
                if (string.IsNullOrEmpty(value))
                {
                    lblTitle.enabled = false;
                }
                else
                {
                    if (_localizeTexts)
                        lblTitle.text = Localization.Get(value);
                    else
                        lblTitle.text = value;
                }
            }
        }
    }

    /// <summary>
    /// Same rules as title, applied to the body label.
    /// </summary>
    public string text
    {
        get
        {
            if (lblText != null)
                return lblText.text;

            return null;
        }
        set
        {
            if (lblText != null)
            {
                if (string.IsNullOrEmpty(value))
                {
                    lblText.enabled = false;
                }
                else
                {
                    if (_localizeTexts)
						lblText.text = Localization.Get(value);
                    else
                        lblText.text = value;
                }
            }
        }
    }
	
	public bool LocalizeTexts
	{
		get { return _localizeTexts; }
		set 
		{
			_localizeTexts = value;
		}
	}

    /// <summary>
    /// Both buttons start in icon mode until a caller supplies captions.
    /// </summary>
    void Awake()
    {
        txtYes = null;
        txtCancel = null;
    }

    // Use this for initialization
    void Start()
    {
        prevTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        // A zero lifetime means no countdown. Because lifetime is clamped to 0 on expiry, this
        // check also stops the timeout from firing again on later frames.
        if (timer == null || lifetime == 0)
            return;

        // Subtracts the real time since the last running frame; prevTime is refreshed at the end
        // of each such frame.
        lifetime -= Time.realtimeSinceStartup - prevTime;
        lifetime = Mathf.Clamp(lifetime, 0, int.MaxValue);

        if (timerType == TimerType.Digital)
        {
            // Example: 75.4 seconds gives 01:15. Hours are dropped, since only the Minutes and
            // Seconds components are shown.
            TimeSpan t = TimeSpan.FromSeconds(lifetime);
            string textTime = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);

            // timerText, when set, is a format string whose {0} receives the time text.
            if (!string.IsNullOrEmpty(timerText))
            {
                timer.text = string.Format(timerText, textTime);
            }
            else
            {
                timer.text = textTime;
            }
        }
        else if (timerType == TimerType.AnalogShort)
        {
			// The cast truncates, so 4.9 seconds shows as 4.
			string textTime = ((int)lifetime).ToString();

            if (!string.IsNullOrEmpty(timerText))
            {
                timer.text = string.Format(timerText, textTime);
            }
            else
            {
                timer.text = textTime;
            }
			
			if (timerSprite != null)
			{
				// Fill shrinks from 1 to 0 as time runs out; 5 of 10 seconds left gives 0.5.
				timerSprite.GetComponent<UISprite>().fillAmount = (lifetime / maxLifetime);
			}
        }
        else
        {
			// Two-digit whole seconds, so 7 shows as 07, with the same fill update as the short
			// analog mode.
			string textTime = string.Format("{0:D2}", (int)lifetime);

            if (!string.IsNullOrEmpty(timerText))
            {
                timer.text = string.Format(timerText, textTime);
            }
            else
            {
                timer.text = textTime;
            }
			
			if (timerSprite != null)
			{
				timerSprite.GetComponent<UISprite>().fillAmount = (lifetime / maxLifetime);
			}
        }

        // onTimeOut takes priority; without it the cancel path runs, and with neither callback the
        // popup stays open at zero.
        if (lifetime <= 0)
        {
            if (onTimeOut != null)
                OnTimeOut();
            else if (onCancel != null)
                SM_OnCancel();
			
            return;
        }
        prevTime = Time.realtimeSinceStartup;
    }

    void OnTimeOut()
    {
        PopupStack.Instance.ClosePopup();
		
		if(onTimeOut != null) onTimeOut();
    }
	
	/// <summary>
	/// Closes first, so onChoice1 runs with this popup already off the stack.
	/// </summary>
	public void SM_OnYes()
    {
		PopupStack.Instance.ClosePopup();
		if(onChoice1 != null) onChoice1();
    }
	
	/// <summary>
	/// Invokes onChoice1 while the popup is still open, then closes it.
	/// </summary>
	public void SM_OnYesCloseAfterCallback()
    {
		if(onChoice1 != null) onChoice1();
		PopupStack.Instance.ClosePopup();
    }
	
	/// <summary>
	/// The popup stays open after onChoice1 runs.
	/// </summary>
	public void SM_OnYesWithoutClose()
    {
		if(onChoice1 != null) onChoice1();
    }
	
	public void SM_OnCancel()
    {
        PopupStack.Instance.ClosePopup();
		
		if(onCancel != null) onCancel();
    }
	
	/// <summary>
	/// Invokes onCancel before closing, the reverse order of SM_OnCancel.
	/// </summary>
	void SM_OnCancelCloseAfterCallback()
    {
		if(onCancel != null) onCancel();
		PopupStack.Instance.ClosePopup();
    }
}
