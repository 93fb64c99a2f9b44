/*
 * Drives a fill bar above the player's ship that tracks burned rows and columns against the
 * level's burnNLines goal. Each row or column burn on the Board raises burnCount. It then either
 * animates the fill up with the FillerAnimation coroutine or, when the bar is full or there is no
 * goal, runs RevertBackground to replay the planet animation. While the planet animation plays,
 * both coroutines hide movable tiles and fade the bar out, then fade it back in and mark movable
 * tiles again if the player is idle. Level events reset the counters, Win fades the bar out for
 * good, and LateUpdate keeps this object on the ship.
 */
using UnityEngine;
using System.Collections;

public class ShipProgressController : MonoBehaviour
{

  // Singleton instance
  private static ShipProgressController _instance;
  public static ShipProgressController Instance
  {
    get { return _instance; }
  }
  // check instance
  private void Awake()
  {
    // The first instance wins; a later copy destroys its whole GameObject, not just this
    // component.
    if (_instance == null)
    {
      _instance = this;
    }
    else
    {
      Destroy(this.gameObject);
    }
  }

  public UISprite progressMain;
  public UISprite progressBackground;
  public FollowCamera followCamera;
  public TweenAlpha progressMainTween;
  public TweenAlpha progressBackgroundTween;

  public bool followProgressBur = true;

  private float fillerCount = 0f;
  private int burnCount = 0;
  private bool youWin = false;

  /// <summary>
  /// True while FillerAnimation runs, so PlayFillerAnimation does not start a second fill over a
  /// running one.
  /// </summary>
  private bool isProcessing = false;
  public bool IsProcessing { get { return isProcessing; } }

  private float timeTweenAlpha = 0.5f;

  public void OnEnable()
  {
    burnCount = 0;

    progressMain.fillAmount = 0f;

    youWin = false;

    isProcessing = false;

    Messenger.AddListener<int>("GoalClosed", OnLevelLoaded);
    // update Burn colums
    Board.ColumnBurnedCallback += OnActivateProgress;
    Board.RowBurnedCallback += OnActivateProgress;
    Messenger.AddListener<int>("LevelLoaded", OnLevelLoaded);

    // Ships whose workName is 'Ship_3' or 'Ship_6' get the bar at local y 1000 instead of 800.
    if (ShipRoot.Instance.CurrentShip.workName == "Ship_3" || ShipRoot.Instance.CurrentShip.workName == "Ship_6")
    {
      progressMain.transform.localPosition = new Vector3(0, 1000, 0);
      progressBackground.transform.localPosition = new Vector3(0, 1000, 0);
    }
    else
    {
      progressMain.transform.localPosition = new Vector3(0, 800, 0);
      progressBackground.transform.localPosition = new Vector3(0, 800, 0);
    }

    CalculateAndSetFiller();
  }

  public void OnDisable()
  {
    ActivateBackground(false);
    Messenger.RemoveListener<int>("GoalClosed", OnLevelLoaded);
    // update Burn column
    Board.ColumnBurnedCallback -= OnActivateProgress;
    Board.RowBurnedCallback -= OnActivateProgress;
    Messenger.RemoveListener<int>("LevelLoaded", OnLevelLoaded);

    // These coroutines were started by name, so they can be stopped by name.
    StopCoroutine("FillerAnimation");
    StopCoroutine("RevertBackground");
  }

  private void OnActivateProgress(int i)
  {
    PlayFillerAnimation();
  }

  private void OnLevelLoaded(int levelId)
  {
    StopCoroutine("FillerAnimation");

    burnCount = 0;
    progressMain.fillAmount = 0f;

    youWin = false;

    fillerCount = 0;
    isProcessing = false;
  }

  public void PlayFillerAnimation(bool ignoreWin = false)
  {
    if (youWin && !ignoreWin)
    {
      return;
    }

    // burnCount is pre-incremented, so the first burn computes with 1; with burnNLines 5 that
    // gives fillerCount 0.2.
    fillerCount = CalculateFiller(++burnCount);

    // A zero target (no goal) or an already full bar skips the fill and only replays the planet
    // animation, unless it is already playing.
    if (fillerCount == 0 || progressMain.fillAmount >= 1)
    {
      // Revert background
      if (!PlanetEnvironment.Instance.IsPlayingAnimation())
      {
        StartCoroutine("RevertBackground");
      }
    }
    else
    {
      // No new coroutine starts while a fill runs or a line is still burning; a running loop reads
      // fillerCount each frame, so it climbs on to the new target.
      if (!isProcessing && !Board.Instance.IsRowOrColumnBurning)
      {
        StartCoroutine("FillerAnimation");
      }
      else
      {
        // process interrupt
        fillerCount = CalculateFiller(burnCount);
      }
    }
  }

  private IEnumerator RevertBackground()
  {
    while (true)
    {
      ActivateBackground(false);

      // Hide movable
      Board.Instance.HideAllMovableTiles(true);

      yield return null;
      // Play planet animation
      PlanetEnvironment.Instance.PlayAnimationOnce();
      yield return null;

      if (!PlanetEnvironment.Instance.IsPlayingAnimation())
      {
        // revert settings
        ActivateBackground(true);


        if (!Player.Instance.IsMoving && !BaseObject.IsBusyObjects() && !youWin)
        {
          // Show movable
          Board.Instance.MarkMovableTiles(true, false);
        }

        break;
      }
      else
      {
        yield return null;
      }

    }
  }

  private IEnumerator FillerAnimation()
  {
    // Lock process
    isProcessing = true;
    //Hide all movable blocks
    Board.Instance.HideAllMovableTiles(true);
    // The fill steps 0.03 per frame, so going from 0 to 0.4 takes 14 frames and ends at 0.42.
    while (progressMain.fillAmount < fillerCount)
    {
      progressMain.fillAmount += 0.03f;
      yield return null;
    }
    // The planet animation follows a fill only if the tutorial disallows ship animation for this
    // level and nothing was spawned, or if the level id is 2.
    if ((!TutorialController.Instance.AllowShipAnimation(GameController.Instance.levelData.id) && !GameController.Instance.WasSpawned) 
      || GameController.Instance.levelData.id == 2)
    {
      ActivateBackground(false);
      yield return null;
      // Play planet animation
      PlanetEnvironment.Instance.PlayAnimationOnce();
      yield return null;
      // Wait for animation finish
      while (true)
      {
        if (!PlanetEnvironment.Instance.IsPlayingAnimation())
        {
          // The fill snaps to the exact target, which removes the overshoot from stepping.
          fillerCount = CalculateFiller(burnCount);
          progressMain.fillAmount = fillerCount;

          ActivateBackground(true);

          // PlayerMoving
          if (!Player.Instance.IsMoving && !BaseObject.IsBusyObjects() && !youWin)
          {          
            // Show movable blocks
            Board.Instance.MarkMovableTiles(true, false);
          }

          // UnLock process
          isProcessing = false;
          yield break;
        }
        yield return null;
      }
    }
  
    // UnLock process
    isProcessing = false;
    yield break;
  }

  /// <summary>
  /// Computes burned lines over the goal, clamped to 0..1. A value of 2 with burnNLines 5 gives
  /// 2*100/5/100 = 0.4. A value of 0 or a goal of 0 gives 0, and a value at or above the goal gives
  /// 1.
  /// </summary>
  private float CalculateFiller(int value = 0)
  {
    if (value != 0 && GameController.Instance.levelData.burnNLines != 0)
    {
      if (value >= GameController.Instance.levelData.burnNLines)
      {
        return 1.0f;
      }
      else
      {
        return Mathf.Clamp01(value * 100.0f / GameController.Instance.levelData.burnNLines / 100.0f);
      }
    }
    else
    {
      return 0f;
    }
  }

  public void Win()
  {
    ActivateBackground(false);
    youWin = true;
    Board.Instance.HideAllMovableTiles(true);
  }

  private void CalculateAndSetFiller()
  {
    ActivateBackground(true);

    progressMain.fillAmount = CalculateFiller(0);
  }

  private void ActivateBackground(bool active = false)
  {

    // After a win the bar can only fade out, and only from near full opacity; requests to show it
    // are ignored.
    if (youWin)
    {
      if (progressMain.alpha > 0.9f)
      {
        StartTweenAlpha(progressMainTween, timeTweenAlpha, 0f);
        StartTweenAlpha(progressBackgroundTween, timeTweenAlpha, 0f);
      }
      return;
    }
    // Fades start only from a settled alpha, below 0.1 to show or above 0.9 to hide, so calls made
    // mid-fade do nothing.
    if ((progressMain.alpha < 0.1f && active ||
        progressMain.alpha > 0.9f && !active))
    {
      StartTweenAlpha(progressMainTween, timeTweenAlpha, active ? 1.0f : 0.0f);

      StartTweenAlpha(progressBackgroundTween, timeTweenAlpha, active ? 1.0f : 0.0f);
    }
  }

  void StartTweenAlpha(TweenAlpha ta, float duration = 0.3f, float toAlpha = 1.000f)
  {
    // The tween starts from the opposite end: a target of 1 starts from 0, and any other target
    // starts from 1.
    ta.from = toAlpha == 1f ? 0f : 1f;
    ta.duration = duration;
    ta.to = toAlpha;
    ta.enabled = true;
  }
  void StopTweenAlpha(TweenAlpha ta)
  {
    ta.enabled = false;
    if (ta.GetComponent<UIWidget>() != null)
    {
      ta.GetComponent<UIWidget>().alpha = 0.000f;
    }
  }

  void LateUpdate()
  {
    if (ShipRoot.Instance != null && ShipRoot.Instance.CurrentShip != null && followProgressBur)
    {
      transform.position = ShipRoot.Instance.CurrentShip.shipRef.transform.position;
    }
  }
}
