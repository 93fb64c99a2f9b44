/*
 * Runs the level-complete screen. Initialize resets state, scores the level and saves progress,
 * then schedules an animation chain: two score ticks run in parallel, the bonus label slides into
 * the main score, the main score animates to the total, and stars, new-record badge and reward are
 * revealed in turn. Each step hands off through one-shot callbacks and coroutines, with
 * ticksRunning joining the two parallel ticks. Disabling the view snaps everything to its final
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelCompletedView : BaseView
{
    public UILabel levelLabel;
    public ScoreTicks resultTicks;
    public UILabel rewardLabel;
    public UILabel addRewardLabel;
    public GameObject results;
    public ScoreTicks addRewardScoreTick;
    public GameObject newRecord;
    public AdvertisementTrigger adTrigger;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public List<GameObject> characterList = new List<GameObject>();

    public GameObject Reward;
    public GameObject WatchAd;

    public AudioSource starShowEffect;
    public AudioSource highScoreEffect;
    public AudioSource addScoreEffect;
    public AudioSource rewardEffect;
    public AudioSource startEffect;
    public Animation rewardGameObjectAnim;

    private LevelData levelData;
    private LevelData levelAchivments;
    private int starsCount;
    private bool isNewRecord;
    private int summaryScore;
    private int reward;
    private int lastScore;

    /// <summary>
    /// Counts the two tick animations started by WaitStartAnimation; GoToScore moves on only when
    /// it drops to zero.
    /// </summary>
    private int ticksRunning = 2;

    private float pauseBeforeMarge = 0.4f;
    private float timeMoveBonus = 0.2f;

    private bool isProcess = false;
    private bool showReward = true;

    /// <summary>
    /// Home position of the bonus label; it is put back here before each run because
    /// WaitAndMoveBonus tweens it to x 0.
    /// </summary>
    private Vector3 oldPosition = new Vector3(400f, -230f);

    /// <summary>
    /// Order matters: ClearData resets counters before CountdownData fills them, and VisualizeData
    /// needs the reward computed there.
    /// </summary>
    public void Initialize(LevelData data, LevelData achivments)
    {
        ClearData();
        levelData = data;
        levelAchivments = achivments;
        CountdownData();
        VisualizeData();
		
		RateUsAlertManager.Instance.CheckRateUs(levelData.id);
    }

    void OnEnable()
    {
        base.OnEnable();

        addRewardScoreTick.transform.localPosition = oldPosition;

        StartCoroutine(ReplaceScoreTick());

        // Replays the reward reveal when the view is re-enabled while the shop view is current,
        // provided a reward was granted.
        if (MainViewManager.Instance.currentView == MainViewManager.Instance.shopView && showReward)
        {
            if (Reward != null)
            {
                if (Reward.GetComponent<Animation>())
                {
                    Reward.SetActive(true);
                    Reward.GetComponent<Animation>().Play();
                    StartTweenAlpha(Reward.GetComponent<TweenAlpha>(), 0.3f, 1);
                }
            }
        }

        if (TutorialController.Instance != null)
        {
            TutorialController.Instance.OnLevelComplete();
        }

        ShowCharacter(false);
		
		string charWorkName = PlayersController.Instance.CurrentCharacter.characterData.workName;
		
		// The first digit 1 to 6 in the work name picks characterList[digit-1]; otherwise the
		// first entry is shown.
		for(int i = 1; i <= 6; i +=1){
			if(charWorkName.Contains(i.ToString())){
				characterList[i-1].SetActive(true);
				return;
			}
		}
		
		characterList[0].SetActive(true);
    }
    IEnumerator ReplaceScoreTick()
    {
        yield return new WaitForEndOfFrame();
        addRewardScoreTick.transform.localPosition = oldPosition;
    }

    private void ShowCharacter(bool show)
    {
        foreach (GameObject go in characterList)
        {
            go.SetActive(show);
        }
    }

    private void ClearData()
    {
        ticksRunning = 2;
        addRewardScoreTick.transform.localPosition = oldPosition;
        addRewardScoreTick.GetComponent<UILabel>().alpha = 1;
        starsCount = 0;
        summaryScore = 0;
        reward = 0;
        lastScore = 0;
    }

    void OnDisable()
    {
        base.OnDisable();
        FinalizeAllAnimations();
        showReward = true;
        Reward.SetActive(false);
        StopTweenAlpha(Reward.GetComponent<TweenAlpha>());
        StopCoroutine(ReplaceScoreTick());
        isProcess = false;
    }



    private void CountdownData()
    {
        levelLabel.text = string.Format(Localization.Get("lbl_level"), levelData.id);

        starsCount = 0;

        summaryScore = levelAchivments.earnNPoints;
        // A score of 20000 or more adds one to the Stars achievement parameter, independent of the
        // level's own thresholds.
        if (summaryScore >= 20000)
        {
            AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.Stars, 1);
        }

        // One star for finishing plus one per threshold reached: with score2 5000 and score3
        // 10000, a score of 7000 gives two stars.
        ++starsCount;

        if (summaryScore >= levelData.score2)
        {
            ++starsCount;
        }

        if (summaryScore >= levelData.score3)
        {
            ++starsCount;
        }

        // The energy system's reward for this star count is capped to the level's energy value and
        // kept non-negative, then added to current energy at once.
        reward = Mathf.Clamp(EnergySystem.Instance.GetReward(starsCount), 0, levelData.energy);
        EnergySystem.Instance.currentEnergy += reward;


        // The stored best is overwritten, and sent to Facebook when signed in, only if this run
        // beats it; the level is marked passed and the next one unlocked either way.
        lastScore = LevelStateManager.Instance.GetLevelPoints(levelData.id);
        if (summaryScore > lastScore)
        {
            LevelStateManager.Instance.SetPoints(levelData.id, summaryScore);
            if (FacebookController.IsAuthenticated)
            {
                FacebookController.Instance.UpdateUserScore(levelData.id, summaryScore);
            }
        }
        LevelStateManager.Instance.SetState(levelData.id, NodeState.PASSED);
        int nextLevelId = LevelManager.Instance.GetIdOfNextLevel(levelData.id);
        LevelStateManager.Instance.SetUnlocked(nextLevelId);
        Messenger.Broadcast("LevelStateUpdated");
    }

    private void VisualizeData()
    {
        ShowAllStarsAndRecord(false);

        rewardLabel.text = reward.ToString();

        // With no reward, the watch-ad button is offered instead of the reward reveal.
        ShowWatchAd(reward == 0);

        Invoke("WaitStartAnimation", 0.2f);
    }

    private void ShowWatchAd(bool show)
    {
        WatchAd.SetActive(show);
        // showReward follows the request, not the ad's readiness: with reward 0 and no ad ready,
        // neither the button nor the reward appears.
        showReward = !show;
        if (!adTrigger.AdIsReady)
        {
            WatchAd.SetActive(false);
        }
    }

    /// <summary>
    /// Bonus for unused moves or time, with moves taking precedence: a 20-move limit finished in 12
    /// gives 8 × 300 = 2400; a 60-second limit finished in 45 gives 15 × 150 = 2250. The difference
    /// is clamped between 0 and the limit, so an overrun gives 0.
    /// </summary>
    private int CountAdditionalScore()
    {
        int counts = 0;
        if (levelData.finishLevelUnderNSteps > 0)
        {
            counts = Mathf.Clamp(levelData.finishLevelUnderNSteps - levelAchivments.finishLevelUnderNSteps, 0, levelData.finishLevelUnderNSteps) * 30 * 10;
        }
        else if (levelData.finishLevelUnderNSeconds > 0)
        {
            counts = Mathf.Clamp(levelData.finishLevelUnderNSeconds - levelAchivments.finishLevelUnderNSeconds, 0, levelData.finishLevelUnderNSeconds) * 15 * 10;
        }
        return counts;
    }

    private void ShowAllStarsAndRecord(bool show)
    {
        star1.SetActive(show);
        star2.SetActive(show);
        star3.SetActive(show);
        newRecord.SetActive(show);
    }

    public void OnMenuLoadEvent()
    {
        // On the last level, the all-levels-completed screen opens once: the level id is stored in
        // PlayerPrefs under allGameCompl, and later visits, or any other level, go to the map
        // centred on the next level.
        if (LevelStateManager.Instance.levelsAmount == levelData.id)
        {
            if (PlayerPrefs.GetInt("allGameCompl") != levelData.id)
            {
                MainViewManager.Instance.OnAllLevelsCompletedViewEvent();
                PlayerPrefs.SetInt("allGameCompl", levelData.id);
                PlayerPrefs.Save();
            }
            else
            {
                MainViewManager.Instance.OnLevelsViewEvent();
                MainViewManager.Instance.LevelMapPosition(levelData.id + 1);
            }

        }
        else
        {
            MainViewManager.Instance.OnLevelsViewEvent();
            MainViewManager.Instance.LevelMapPosition(levelData.id + 1);
        }
    }
	
	public void OnShareEvent()
	{
        FacebookController.Instance.ShareBestScoreStory(levelData.id, levelAchivments.earnNPoints);
	}

    private void WaitStartAnimation()
    {
        if (isProcess)
        {
            return;
        }
        isProcess = true;
        addScoreEffect.PlayEffect(true);
		// Each tick registers GoToScore as a one-shot callback; the main tick counts the score
		// without the bonus and the second counts the bonus, so the two add up to earnNPoints.
		EventDelegate.Add(resultTicks.onFinishTick, GoToScore, true);
        resultTicks.GoTickAnimation(levelAchivments.earnNPoints - CountAdditionalScore(), 1f);
		EventDelegate.Add(addRewardScoreTick.onFinishTick, GoToScore, true);
        addRewardScoreTick.GoTickAnimation(CountAdditionalScore(), 1f);
    }


    private void GoToScore()
    {
		// Called once per finished tick; only the second call, when ticksRunning reaches zero,
		// moves on to the bonus merge.
		if(--ticksRunning == 0){
	        StartCoroutine(WaitAndMoveBonus(pauseBeforeMarge));
		}
    }

    IEnumerator WaitAndMoveBonus(float second)
    {
        yield return new WaitForSeconds(second);
        // Slides the bonus label to x 0 over 0.2 s while fading it out over 0.3 s; the chain
        // continues when the slide ends.
        var tp = TweenPosition.Begin(addRewardScoreTick.gameObject, timeMoveBonus, new Vector3(0, addRewardScoreTick.transform.localPosition.y));
		TweenAlpha.Begin(addRewardScoreTick.gameObject, timeMoveBonus + 0.1f, 0);
		EventDelegate.Add(tp.onFinished, ContinueBonusTick, true);
    }
	
	private void ContinueBonusTick()
	{
		EventDelegate.Add(resultTicks.onFinishTick, ShowStarsAfterTick, true);
		// Passes the base score and bonus to the main label's scale animation; ShowStarsAfterTick
		// runs once that finishes.
		resultTicks.GoScaleAnimation(levelAchivments.earnNPoints - CountAdditionalScore(), CountAdditionalScore());
	}
	
	private void FinalizeAllAnimations()
	{
		// Puts the view in its end state: total score, full scale, hidden bonus label, no pending
		// start, and stars, record badge and reward shown by the same rules ShowStars uses. The
		// levelData null checks cover a disable before any Initialize; star1 needs none since it
		// always shows.
		resultTicks.tickObject.text = summaryScore.ToString();
		results.transform.localScale = Vector3.one;
        TweenAlpha.Begin(addRewardScoreTick.gameObject, 0, 0);

        CancelInvoke("WaitStartAnimation");

        star1.SetActive(true);
        star1.GetComponent<Animation>().Stop();
        star1.transform.localScale = Vector3.one;

        if (levelData != null && summaryScore >= levelData.score2)
        {
            star2.SetActive(true);
            star2.GetComponent<Animation>().Stop();
            star2.transform.localScale = Vector3.one;
        }

        if (levelData != null && summaryScore >= levelData.score3)
        {
            star3.SetActive(true);
            star3.GetComponent<Animation>().Stop();
            star3.transform.localScale = Vector3.one;
        }

        if (levelData != null && summaryScore > lastScore && lastScore >= 0)
        {
            newRecord.SetActive(true);
            newRecord.GetComponent<Animation>().Stop();
            newRecord.transform.localScale = Vector3.one;
        }

        if (showReward)
        {
            if (Reward != null)
            {
                if (Reward.GetComponent<Animation>())
                {
                    Reward.SetActive(true);
                    Reward.GetComponent<Animation>().Stop();
                    Reward.transform.localScale = Vector3.one;
                }
            }
        }
	}
	
	public void ShowStarsAfterTick()
	{
		StartCoroutine(ShowStars());
	}

	/// <summary>
	/// Reveals each earned item in order, waiting one star's clip length before the next; star1
	/// always shows, and the record badge needs a score above the previous best, which was read
	/// before SetPoints saved the new one.
	/// </summary>
	private IEnumerator ShowStars()
	{
        starShowEffect.PlayEffect(true);
		star1.SetActive(true);
        star1.GetComponent<Animation>().Play();
		

		yield return new WaitForSeconds(star1.GetComponent<Animation>().clip.length);

        if (summaryScore >= levelData.score2)
        {
            starShowEffect.PlayEffect(true);
            star2.SetActive(true);
            star2.GetComponent<Animation>().Play();
            yield return new WaitForSeconds(star2.GetComponent<Animation>().clip.length);
        }

        if (summaryScore >= levelData.score3)
		{
            starShowEffect.PlayEffect(true);
            star3.SetActive(true);
            star3.GetComponent<Animation>().Play();
			
            yield return new WaitForSeconds(star3.GetComponent<Animation>().clip.length);
		}

        if (summaryScore > lastScore && lastScore >= 0)
		{
            highScoreEffect.PlayEffect(true);
            newRecord.SetActive(true);
            newRecord.GetComponent<Animation>().Play();
		}

        if (showReward)
        {
            if (Reward != null)
            {
                if (Reward.GetComponent<Animation>())
                {
                    Reward.SetActive(true);
                    rewardEffect.PlayEffect(true);                
                    Reward.GetComponent<Animation>().Play();
                    StartTweenAlpha(Reward.GetComponent<TweenAlpha>(), 0.3f, 1);
                }
            }
        }
	}
	

    /// <summary>
    /// Restarts the tween from its first frame, fading from 0 to toAlpha over the given duration.
    /// </summary>
    private void StartTweenAlpha(TweenAlpha ta, float duration = 0.3f, float toAlpha = 1)
    {
        ta.ResetToBeginning();
        ta.from = 0;
        ta.duration = duration;
        ta.to = toAlpha;
        ta.enabled = true;
    }

    /// <summary>
    /// Disabling stops the tween where it is, so the widget's alpha is also forced to 0 to hide it.
    /// </summary>
    private void StopTweenAlpha(TweenAlpha ta)
    {
        ta.enabled = false;
        if (ta.GetComponent<UIWidget>() != null)
        {
            ta.GetComponent<UIWidget>().alpha = 0;
        }
    }

    protected override void PrefillView()
    {
        base.PrefillView();
        // The start sound plays only when the view opens from, or while on, the game view.
        if (MainViewManager.Instance.previousView == MainViewManager.Instance.gameView ||
            MainViewManager.Instance.currentView == MainViewManager.Instance.gameView)
        {
            startEffect.PlayEffect(true);
        }
    }
}
