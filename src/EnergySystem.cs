/*
 * Tracks the current character's energy, refills it one point per restoreDelay seconds from a
 * stored start timestamp, and adds a bonus after a finished rewarded ad. Energy and the refill
 * start live on PlayersController.Instance.CurrentCharacter, and restoreTimerStartTime mirrors
 * that start. Elapsed time is recomputed every frame and on resume. The RestoreTimer setter turns
 * elapsed seconds into whole points, moves the start so that leftover seconds carry over, and
 * stops the timer at maximum. Switching characters saves the outgoing character's progress and
 * loads the incoming one. Other characters catch up through UpdateCharacterEnergy.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class EnergySystem : MonoBehaviour 
{
    /// <summary>
    /// This static value is overwritten in Awake from PlayerPrefs and again on every character
    /// switch from the new character's data.
    /// </summary>
    private static int maxEnergy = 20;
    /// <summary>
    /// This is seconds per energy point (energyRebootTimeMin × 60). The RestoreTimer setter divides
    /// by it.
    /// </summary>
    public static int restoreDelay { get; private set; }
	
	public GameObject energyRefillPopup;
	public GameObject parentToRefill;
    public GameObject energyRewardPopup;

	public AudioSource addBozonEffect;
	
	/// <summary>
	/// Set only during Awake's catch-up, so energy gained while the game was closed plays no sound.
	/// </summary>
	private bool awakePeriod = false;
    /// <summary>
    /// Stops Update from recomputing the timer while UpdateEnergy swaps in another character's
    /// values.
    /// </summary>
    bool pause = false;
	
	#region SINGLETON
	private static EnergySystem _instance;

	public static EnergySystem Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (EnergySystem)FindObjectOfType(typeof(EnergySystem));
			}
			
			return _instance;
		}
	}
	#endregion

    public Callback< int > energyChangedEvent;
    public Callback< int > restoreTimerChangedEvent;
    /// <summary>
    /// This is the timestamp the current refill period counts from. A value of zero means no refill
    /// is running, and UpdateRestoreTimer then does nothing.
    /// </summary>
    int restoreTimerStartTime;

    public int currentEnergy
    {
        get
        {
            // Stored energy is clamped to 0..maxEnergy on every read.
            return Mathf.Clamp(PlayersController.Instance.CurrentCharacter.currentEnergy, 0, maxEnergy);
        }
        set
        {
            // Energy is read before the assignment so that a gain can be detected. The sound plays
            // only for increases outside Awake.
            int previousEnergy = currentEnergy;
            value = Mathf.Clamp(value, 0, maxEnergy);
            if ( value > previousEnergy && !awakePeriod )
            {
                SoundExtensions.PlayEffect(addBozonEffect, true);
            }
            PlayersController.Instance.CurrentCharacter.currentEnergy = value;
            // OnEnergyChanged runs before listeners are told, so the refill timer has already
            // started or stopped when they react.
            OnEnergyChanged();
            if (energyChangedEvent != null)
                energyChangedEvent.Invoke(value);
        }
    }

    public int GetEnergyByCharacter(CharacterData target)
    {
        PlayerCharacter player = PlayersController.Instance.playerCharacterList.Find(p => p.characterData.workName == target.workName);
        if (player != null && player != PlayersController.Instance.CurrentCharacter)
            return player.currentEnergy;
        return currentEnergy;
    }

    int _restoreTimer;
    public int RestoreTimer
    {
        get
        {
            return _restoreTimer;
        }
        private set
        {
            // Example: with restoreDelay 300 and 700 seconds elapsed, energyToRestore is 2.
            value = Mathf.Max(0, value);
            
            // Only a changed value is processed, so restoreTimerChangedEvent fires once per
            // elapsed-second change rather than every frame.
            if (value != _restoreTimer)
            {
                _restoreTimer = IntegerExtensions.Repeat(value, restoreDelay);
                int energyToRestore = value / restoreDelay;
                if (energyToRestore > 0)
                {
                    // This goes through the currentEnergy setter, which clamps, plays the gain
                    // sound and runs OnEnergyChanged.
                    currentEnergy += energyToRestore;

                    if (currentEnergy < maxEnergy)
                    {
                        // Setting the start to now minus the kept seconds lets the partial
                        // progress toward the next point carry over instead of restarting from
                        // zero.
                        SetRestoreTimer(GetCurrentTime() - _restoreTimer);
                        StartRestoreTimer();
                    }
                    else
                    {
                        // At maximum the leftover seconds are discarded and the start is zeroed,
                        // so no refill runs until energy drops again.
                        _restoreTimer = 0;
                        StopRestoreTimer();
                    }
                }

                if (restoreTimerChangedEvent != null)
                    restoreTimerChangedEvent.Invoke( _restoreTimer );
            }


        }
    }
    /// <summary>
    /// The ad reward and character-switch messages are handled only while this component is
    /// enabled.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener< ShowResult, string >("OnRewardableAdViewed", OnRewardableAdViewed);
        Messenger.AddListener<PlayerCharacter>("ChoseNewCharacter", UpdateEnergy);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener< ShowResult, string >("OnRewardableAdViewed", OnRewardableAdViewed);
        Messenger.RemoveListener<PlayerCharacter>("ChoseNewCharacter", UpdateEnergy);
    }
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }

        // A character's restoreTimer holds a start timestamp, not a remaining countdown.
        if (PlayersController.Instance.CurrentCharacter != null)
            restoreTimerStartTime = PlayersController.Instance.CurrentCharacter.restoreTimer;
        else
            restoreTimerStartTime = 0;
        // A maxEnergy saved by IncreaseMaxEnergyOn takes precedence over the character's own
        // maximum.
        maxEnergy = PlayerPrefs.GetInt("maxEnergy", PlayersController.Instance.CurrentCharacter != null ? PlayersController.Instance.CurrentCharacter.characterData.maxEnergy : maxEnergy);
        restoreDelay = GameSettings.energyRebootTimeMin * 60;

		awakePeriod = true;
		
		// This catches up the time passed since the stored start, with the gain sound muted by
		// awakePeriod.
		UpdateRestoreTimer();
		
		awakePeriod = false;
    }
    private void Update()
    {
        if (!pause)
            UpdateRestoreTimer();
    }
    private void OnApplicationPause(bool pauseStatus)
    {
        // On resume the timer catches up at once rather than on the next Update.
        if (!pauseStatus)
        {
            UpdateRestoreTimer();
        }        
    }
    public int GetReward(int starsCount)
    {
        // Out-of-range stars are clamped first. The mapping is 3 stars to 2 energy, 2 stars to 1,
        // and anything else to 0.
        starsCount = Mathf.Clamp(starsCount, 0, 3);
        if (starsCount == 3) return 2;
        if (starsCount == 2) return 1;
        else return 0;
    }
    private void OnEnergyChanged()
    {
        PlayersController.Instance.UpdateEnergy();

        if(currentEnergy < maxEnergy)
        {
            // The timer starts only when the character has no start timestamp, so a period already
            // counting is not reset when energy changes mid-refill.
            if(PlayersController.Instance.CurrentCharacter != null && PlayersController.Instance.CurrentCharacter.restoreTimer == 0)
                StartRestoreTimer();            
        }
        else
        {
            // Full energy clears the period and reports 0 to listeners so that timer displays
            // reset.
            _restoreTimer = 0;
            
            StopRestoreTimer();

            if (restoreTimerChangedEvent != null)
                restoreTimerChangedEvent.Invoke(_restoreTimer);
        }
    }
    private int GetCurrentTime()
    {
        return TimeUtils.GetTimeStamp();
    }
    private void SetRestoreTimer( int val )
    {
        // The mirror field is updated even when no character is selected. The character's copy is
        // updated only when one exists.
        restoreTimerStartTime = val;
        if (PlayersController.Instance.CurrentCharacter == null) return;
        PlayersController.Instance.CurrentCharacter.restoreTimer = val;
    }
    private void StartRestoreTimer()
    {
        // A nonzero elapsed value means a period is already counting, so now is stamped only when
        // none is.
        if(RestoreTimer == 0)
        {
            SetRestoreTimer(GetCurrentTime());
        }
    }
    private void StopRestoreTimer()
    {
        SetRestoreTimer(0);
    }
    private void UpdateRestoreTimer()
    {
        // Elapsed seconds come from the stored timestamp each call, so frames or background time
        // missed in between are settled in one assignment.
        if(restoreTimerStartTime > 0)
        {
            RestoreTimer = GetCurrentTime() - restoreTimerStartTime;
        }
    }
    public static int GetMaxEnergy()
    {
        return maxEnergy;
    }
	public void IncreaseMaxEnergyOn( int amount )
	{
		// The new maximum is persisted. OnEnergyChanged then starts a refill if energy now sits
		// below it.
		maxEnergy += amount;
		PlayerPrefs.SetInt("maxEnergy", maxEnergy);
		PlayerPrefs.Save();

		OnEnergyChanged();
	}
	public void ClearTime()
	{
		// This goes through the setter, where 0 divided by restoreDelay adds no energy. Listeners
		// are notified only if the timer was nonzero.
		RestoreTimer = 0;
	}
	public void ShowRefillPopup()
	{
		if(energyRefillPopup != null)
		{
			GameObject go = NGUITools.AddChild(parentToRefill.gameObject, energyRefillPopup);

            PopupStack.Instance.OpenPopup(go);

		}
	}
    public int GetFullRestoreTime()
    {
        if(currentEnergy == maxEnergy)
        {
            return 0;
        }
        // Example: delay 300, energy 17 of 20 and 100 seconds into the current point gives 300 × 3
        // − 100 = 800 seconds.
        int time = restoreDelay * (maxEnergy - currentEnergy);

        time -= RestoreTimer;

        return time;
    }
    public int GetFullRestoreTimeForCharacter(PlayerCharacter player)
    {
        if (player == null)
        {
            return 0;
        }
        // The current character uses the live timer. Others use their stored start timestamp
        // against the clock.
        if(PlayersController.Instance.CurrentCharacter == player)
        {
            return GetFullRestoreTime();
        }
        if(player.currentEnergy == player.characterData.maxEnergy)
        {
            return 0;
        }
        int time = restoreDelay * (player.characterData.maxEnergy - player.currentEnergy);

        time -= GetCurrentTime() - player.restoreTimer;

        return time;
    }
    public bool IsFull()
    {
        return currentEnergy >= maxEnergy;
    }
    private void OnRewardableAdViewed(ShowResult showResult, string zoneId)
    {
        if(showResult == ShowResult.Finished)
        {
            // Only a Finished result pays out. The bonus goes through the setter, so it is clamped
            // to the maximum.
            currentEnergy += GameSettings.adsEnergyReward;
            if (energyRewardPopup != null)
            {
                GameObject go = NGUITools.AddChild(PopupStack.Instance.gameObject, energyRewardPopup);

                PopupStack.Instance.OpenPopup(go);

            }
        }
    }
    private void UpdateEnergy(PlayerCharacter plCh)
    {
        pause = true;
        // Before the swap, the outgoing character's start is rebuilt as now minus the elapsed
        // seconds so that its partial progress is kept. A full character gets 0.
        if (PlayersController.Instance.previousCharacter != null && PlayersController.Instance.previousCharacter != plCh)
        {
            if (PlayersController.Instance.previousCharacter.currentEnergy < PlayersController.Instance.previousCharacter.characterData.maxEnergy)
                PlayersController.Instance.previousCharacter.restoreTimer = GetCurrentTime() - _restoreTimer;
            else
                PlayersController.Instance.previousCharacter.restoreTimer = 0;
        }
        restoreTimerStartTime = plCh.restoreTimer;
        maxEnergy = plCh.characterData.maxEnergy;
        // maxEnergy is set first so that this assignment clamps against the incoming character's
        // maximum.
        currentEnergy = plCh.currentEnergy;
        restoreDelay = GameSettings.energyRebootTimeMin * 60;
        pause = false;
        // Refill for the incoming character is caught up only after pause is cleared and all its
        // values are loaded.
        UpdateRestoreTimer();
    }
    public bool UpdateCharacterEnergy(PlayerCharacter player, ref int fullRestore)
    {
        bool changed = false;
        // The current character is skipped because the live timer handles it. fullRestore is
        // incremented for each character that is full after this call.
        if (player == PlayersController.Instance.CurrentCharacter) return changed;
        if(player.currentEnergy >= player.characterData.maxEnergy)
        {
            ++fullRestore;
            return changed;
        }
        // This counts whole points earned since the stored start. With delay 300 and 650 seconds
        // elapsed, diff is 2. A start of 0 means no refill, so nothing is added.
        int diff = (GetCurrentTime() - player.restoreTimer) / restoreDelay;
        if(diff > 0 && player.restoreTimer > 0)
        {
            player.currentEnergy = Mathf.Min(player.currentEnergy + diff, player.characterData.maxEnergy);
            changed = true;
            if(player.currentEnergy < player.characterData.maxEnergy)
            {
                // The start moves on by the points earned, so the 50 leftover seconds in that
                // example carry into the next point.
                player.restoreTimer += diff * restoreDelay;
            }
            else
            {
                player.restoreTimer = 0;
                ++fullRestore;
            }
        }
        return changed;
    }
}
