/*
 * Runs one level of a tile-board game as a singleton MonoBehaviour. LoadLevel clones the level
 * data, adds character bonuses, builds the board, places the player and plays the intro;
 * OnPlayerLanded then starts a once-per-second timer. Taps move the player and count steps. Board,
 * object and player events only raise the checkCanBurnLine flag, which Update turns into one
 * CheckCanBurnLine pass that resolves actions, burns lines, moves objects and then decides win,
 * fail or next move. Burned lines are refilled by PrefillRow/PrefillColumn, which copy off-board
 * level tiles or generate random objects; win and fail paths stop the timer, fill analytics and
 * open popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;

public class GameController : MonoBehaviour
{

    /// <summary>
    /// Signature of the callback that OnScaleAnimationEnergy stores and AnimationEnergyScale
    /// invokes once the energy label animation has finished.
    /// </summary>
    public delegate void CallbackHandler();

    public UIPanel playerTopPanel;
    public GameObject playerPrefab;
    public GameObject saveMePopupPrefab;
    public GameObject completedPopupPrefab;
    public GameObject blockedPopupPrefab;

    public List<GameObject> testObjects = new List<GameObject>();

    public AudioSource wrongTile;
    public AudioSource tilerEffect;
    public AudioSource startTimeEffect;
    public AudioSource ticTacEndEffect;
    public AudioSource youWinEffect;
    public AudioSource crystalFinalEffect;

    /// <summary>
    /// Invoked from OnPlayerMoved after each finished move, but not while a level is loading.
    /// </summary>
    public Callback PlayerActionCallback;
    /// <summary>
    /// Static HUD refresh hook, raised after every change to steps, lines, score or seconds so the
    /// HUD can re-read the counters.
    /// </summary>
    public static Callback RefreshHUD;
    /// <summary>
    /// Invoked only after a tap that the player accepted as a move, right after MoveTo and the
    /// remarking of movable tiles.
    /// </summary>
    public Callback onCorrectTileClick;

    /// <summary>
    /// Raised at the end of LoadLevel with the loaded level id, after the board and the player
    /// exist and before the start-goal popup opens.
    /// </summary>
    public static Callback<int> LevelLoadCallback;

    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject in Awake,
    /// so Instance keeps pointing at the first controller.
    /// </summary>
    private static GameController _instance;

    public static GameController Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// True from the start of LoadLevel until OnPlayerLanded. While it is true, object and player
    /// events do not schedule checks, StopTimer/StartTimer leave the player avatar alone, and
    /// Update keeps the HUD blocker on.
    /// </summary>
    public bool IsLoadingLevel { get; private set; }
    /// <summary>
    /// Selects which branch FinishedFlyAnimationOnWin runs. SpawFinalCrystals and
    /// StartWaitAnimationOn set it, DeleteObjectsAfterWin and OnEnable clear it.
    /// </summary>
    public bool WasSpawned
    {
        get
        {
            return wasSpawned;
        }
    }

    /// <summary>
    /// Pool of glow particles that GetNextParticle hands out round-robin. HideParticles parks every
    /// entry at the spaceship when a level loads.
    /// </summary>
    public List<ParticleSystem> finalCrystalGlow = new List<ParticleSystem>();

    /// <summary>
    /// Distance, in lines beyond each board edge, of the next level-data line to copy in when that
    /// side is refilled. Each starts at 1, the first line just outside the edge. LoadLevel resets
    /// them, and PrefillColumn/PrefillRow advance them after each copy, so a second refill on the
    /// same side reads the line one step further out.
    /// </summary>
    private int fromLeeftCount = 1;
    private int fromRightCount = 1;
    private int fromUpCount = 1;
    private int fromDowntCount = 1;

    /// <summary>
    /// Updated in OnPlayerMoved from Player.GetTile, so it holds the tile of the last completed
    /// move rather than the move in progress.
    /// </summary>
    private Tile _lastPlayerTile;

    public Tile LastPlayerTile
    {
        get { return _lastPlayerTile; }
    }

    /// <summary>
    /// Starts at -1 because GetNextParticle pre-increments it, so the first particle used is index
    /// 0. Its parity also picks the side of the arc in SpawningFlyParticle.
    /// </summary>
    private int lastGlowParticleFired = -1;

    /// <summary>
    /// Hint mode. Every assignment resets the idle counter to -1, and IncrementSeconds adds one per
    /// second while hints are on and the player stands still. Trace: set true → -1, then 0, 1, and
    /// on the third tick 2, when ProcessHint starts scaling tiles.
    /// </summary>
    public bool MarkHintTile
    {
        get
        {
            return showHint;
        }
        set
        {
            lastMoveSec = -1;

            showHint = value;
        }
    }

    /// <summary>
    /// Working copy of the level definition, with character bonuses and rotation already applied.
    /// It holds the targets and limits that the achievements object is compared against.
    /// </summary>
    public LevelData levelData;
    /// <summary>
    /// Progress counters in the same shape as levelData. Its objectsCondition entries are built in
    /// the same order as levelData's, and CheckGoalsWorks, InitializeAnaliticsData,
    /// SumObjectCondition and GetIntelegentObject all compare the two lists index by index.
    /// </summary>
    public LevelData currentLevelAchievments;
    public GameObject aboveBoardBlocker;
    public GameObject aboveHUDBlocker;
    public GameObject border4on4;
    public GameObject transferingPanel;
    public GameObject startGoalPopup;
    public GameObject hintPopup;
    public UISprite blocker;
    public Animator timeAnimator;
    /// <summary>
    /// Mega-jumps granted by the current character. CheckCanBurnLine uses one each time the player
    /// has no movable tile, instead of ending the level as Blocked.
    /// </summary>
    private int bonusMegajump;

    public GameObject trail;

    public ScoreTicks scoreLabel;

    /// <summary>
    /// Set by StopTimer and cleared by StartTimer and FinishedFlyAnimationOnWin. While it is true,
    /// CheckCanBurnLine does nothing and the out-of-time check does not start.
    /// </summary>
    private bool gameWasFinished = false;
    /// <summary>
    /// Deferred request for a CheckCanBurnLine pass. Many events set it and Update consumes it at
    /// most once per frame.
    /// </summary>
    private bool checkCanBurnLine = false;
    /// <summary>
    /// Read through WasSpawned. It selects between the crystal-spawn phase and the cleanup phase of
    /// the win sequence.
    /// </summary>
    private bool wasSpawned = false;

    /// <summary>
    /// Set in RefreshAnalitics when a level loads. InitializeAnaliticsData measures level duration
    /// from it in wall-clock seconds.
    /// </summary>
    private DateTime startTime;
    /// <summary>
    /// Idle seconds used by ProcessHint. The MarkHintTile setter, StopTimer and StartTimer reset
    /// it.
    /// </summary>
    private int lastMoveSec = 0;

    /// <summary>
    /// True while the blocker fades out, so Update does not restart the fade each frame.
    /// BlockerClearedWithAlfa clears it when the tween ends.
    /// </summary>
    private bool isTweeningBlocker = false;
    /// <summary>
    /// The wrong-tap hint popup currently shown. A new one is created only after this compares
    /// equal to null, which Unity also reports once the object is destroyed.
    /// </summary>
    private GameObject wrongTapHintPopup;

    public static Callback<int> TapJoyTrigger;

    private bool showHint;
    /// <summary>
    /// Set by YouWin and the win spawn phase, cleared on load. It keeps the HUD blocker on and
    /// stops Update from re-marking movable tiles after a win.
    /// </summary>
    private bool gameFinished;
    /// <summary>
    /// True while WaitGameOver runs, so IncrementSeconds starts at most one out-of-time coroutine
    /// at a time.
    /// </summary>
    private bool isProcess;

    public UILabel energyLabel;
    private CallbackHandler energyCallback;
    /// <summary>
    /// Blocks a second energy intro while one runs. DelayBeforeTeleportingPlayer clears it after
    /// the player is placed on the board.
    /// </summary>
    private bool isStartPLayAnimationInProgress;
    /// <summary>
    /// Energy value at which AnimationEnergyLabel stops counting down: current energy minus the
    /// level's cost.
    /// </summary>
    private int energyCounter;
    public Animation bozonCopyAnimation;
    public Animation energyLabelAnimation;
    public TweenAlpha bozonTweenAlpha;

    /// <summary>
    /// Scratch state shared by the random refill helpers. randTile == -1 means no targeted object
    /// is forced for this line, nameTargetObject is that object's type, and replace stays true
    /// until the target is seen on the refilled line.
    /// </summary>
    private int countInserted;
    private int lastRow;
    private int randTile;
    private int movesLeft;
    private int timeLeft;
    private string nameTargetObject;
    private int sum;
    private int targetIndex;
    private bool replace = true;

    /// <summary>
    /// Keeps the singleton. A duplicate controller removes its whole GameObject, not just this
    /// component.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Resets the spawn and blocker state and subscribes to the static game events. Static events
    /// keep the handlers alive, so each += here has a matching -= in OnDisable; a disabled
    /// controller then gets no callbacks.
    /// </summary>
    void OnEnable()
    {
        wasSpawned = false;
        isTweeningBlocker = false;
        blocker.gameObject.SetActive(false);
        Tile.clickCallback += OnTileClick;

        BaseObject.ObjectTileChangedCallback += OnObjectTileChanged;
        BaseObject.IdleCallback += OnObjectIdle;
        BaseObject.StateFinishedCallback += OnStateFinished;
        BaseObject.RemovedCallback += OnObjectRemoved;

        Board.ColumnBurnedCallback += OnColumnBurned;
        Board.RowBurnedCallback += OnRowBurned;

        Player.PlayerMovingCallback += OnPlayerMoving;
        Player.PlayerMovedCallback += OnPlayerMoved;
    }

    void OnDisable()
    {
        Tile.clickCallback -= OnTileClick;

        BaseObject.ObjectTileChangedCallback -= OnObjectTileChanged;
        BaseObject.IdleCallback -= OnObjectIdle;
        BaseObject.StateFinishedCallback -= OnStateFinished;
        BaseObject.RemovedCallback -= OnObjectRemoved;

        Board.ColumnBurnedCallback -= OnColumnBurned;
        Board.RowBurnedCallback -= OnRowBurned;

        Player.PlayerMovingCallback -= OnPlayerMoving;
        Player.PlayerMovedCallback -= OnPlayerMoved;
    }

    /// <summary>
    /// The flag is cleared before CheckCanBurnLine runs. Any request raised during that pass is
    /// therefore kept and handled on the next frame instead of being lost.
    /// </summary>
    void Update()
    {
        if (checkCanBurnLine)
        {
            checkCanBurnLine = false;
            CheckCanBurnLine();
        }


        // While the planet animation plays, the board blocker fades in to alpha 0.6 over 0.2 s.
        // When the animation stops, the blocker fades out. Movable tiles are re-marked first, but
        // only if no win, load, busy object or ship process is pending.
        if (PlanetEnvironment.Instance.IsPlayingAnimation())
        {
            if (!blocker.gameObject.activeSelf && !isTweeningBlocker)
            {
                blocker.gameObject.SetActive(true);
                blocker.alpha = 0;
                TweenAlpha.Begin(blocker.gameObject, 0.2f, 0.6f);
            }
        }
        else
        {
            if (blocker.gameObject.activeSelf && !isTweeningBlocker)
            {
                isTweeningBlocker = true;
               
                if (!gameFinished && !IsLoadingLevel && !BaseObject.IsBusyObjects() && !ShipProgressController.Instance.IsProcessing)
                {
                    Board.Instance.MarkMovableTiles(true);
                }

                TweenAlpha tween = TweenAlpha.Begin(blocker.gameObject, 0.2f, 0f);
                tween.SetOnFinished(BlockerClearedWithAlfa);
            }
        }

        // The HUD blocker is on during loading. In a tutorial it follows AllowShowPause. Otherwise
        // it is on only after the level has finished.
        if (IsLoadingLevel)
        {
            if (!aboveHUDBlocker.activeSelf)
            {
                aboveHUDBlocker.SetActive(true);
            }
        }
        else if(TutorialController.Instance.IsTutorial && !gameFinished)
        {
            if (TutorialController.Instance.AllowShowPause() && aboveHUDBlocker.activeSelf)
            {
                aboveHUDBlocker.SetActive(false);
            }
            else if (!TutorialController.Instance.AllowShowPause() && !aboveHUDBlocker.activeSelf)
            {
                aboveHUDBlocker.SetActive(true);
            }            
        }
        else
        {
            if (!gameFinished && aboveHUDBlocker.activeSelf)
            {
                aboveHUDBlocker.SetActive(false);
            }
            else if(gameFinished && !aboveHUDBlocker.activeSelf)
            {
                aboveHUDBlocker.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The early return ignores a fade-out finish that arrives after the flag was reset, so a
    /// blocker shown again in the meantime stays visible.
    /// </summary>
    private void BlockerClearedWithAlfa()
    {

        if (!isTweeningBlocker)
        {
            return;
        }

        blocker.gameObject.SetActive(false);
        isTweeningBlocker = false;
    }

    /// <summary>
    /// Public entry point that gives the same handling as a Tile.clickCallback click.
    /// </summary>
    public void OnTileTap(Tile tile)
    {
        OnTileClick(tile);
    }

    /// <summary>
    /// Drops the tap while anything is still resolving: a line burning, busy objects, an object
    /// waiting to move, a running player animation or the ship process. Taps are never queued, only
    /// ignored.
    /// </summary>
    private void OnTileClick(Tile tile)
    {
        if (Board.Instance.IsRowOrColumnBurning || BaseObject.IsBusyObjects() ||
            BaseObject.GetNextMovableObject() != null)
        {
            return;
        }

        if (!Player.Instance.IsAnimationFinished)
        {
            return;
        }
        
        if (ShipProgressController.Instance.IsProcessing)
        {
            return;            
        }

        // In a tutorial, the two TutorialController checks for this level and tile decide whether
        // the tap is refused with the wrong-tile sound. A tap made while the player is still
        // moving is also dropped.
        if (TutorialController.Instance.IsTutorial)
        {
            if (TutorialController.Instance.AllowMoveToTille(levelData.id, tile) || !TutorialController.Instance.AllowMoveToTile(levelData.id, tile))
            {
                if (wrongTile)
                {
                    wrongTile.PlayEffect();
                }
                return;
            }
            if (Player.Instance.IsMoving)
            { 
                return;            
            }
        }

        // Any tap leaves hint mode, and through the setter the idle counter restarts.
        MarkHintTile = false;

        // An accepted move adds one to both step counters. makeNSteps feeds the step goal;
        // finishLevelUnderNSteps counts steps used against the step limit. Score is counted for
        // the target tile before MoveTo runs.
        if (Player.Instance != null && !Player.Instance.IsMoving && Player.Instance.CanMoveTo(tile))
        {
            Board.Instance.ClearCounterBurnedLines();

            currentLevelAchievments.makeNSteps++;
            currentLevelAchievments.finishLevelUnderNSteps++;

            AddToScore(ScoreCounter.Instance.CountFreeStep(tile, true));
           
            BaseObject.ClearMovingFlags();
                        
            Player.Instance.MoveTo(tile);
            Board.Instance.MarkMovableTiles(true);

            if (onCorrectTileClick != null)
                onCorrectTileClick();
            // Portal handling compares the tapped tile with the tile Player.GetTile returns right
            // after MoveTo. If only the latter holds a Portal, every portal is closed and that
            // portal plays its effect. If both hold one, that portal plays its effect and closes.
            if (!tile.HasObject(Portal.Filter) && Player.Instance.GetTile().HasObject(Portal.Filter))
            {
                    var portal = Player.Instance.GetTile().GetObject<Portal>();
                    Portal.OpenPortals(false);
                    portal.PlayEffect(false, true);

            }
            else if (Player.Instance.GetTile().HasObject(Portal.Filter))
            {
				var portal = Player.Instance.GetTile().GetObject<Portal>(); 
                portal.playEffect = true;
                portal.PlayEffect(false);
				portal.ClosePortal();
            }
            
            if (RefreshHUD != null)
            {
                RefreshHUD();
            }

        }
        else
        {
            // Refused tap: the sound plays and, on levels up to GameSettings.lastLevelWithHints,
            // one hint popup opens. Another opens only after that one is gone.
            if (wrongTile)
            {
                wrongTile.PlayEffect();
            }

            if (levelData.id <= GameSettings.lastLevelWithHints && wrongTapHintPopup == null)
            {
                wrongTapHintPopup = NGUITools.AddChild(MainViewManager.Instance.gameView, hintPopup);
                wrongTapHintPopup.GetComponent<HintPopup>().Message = Localization.Get("const_wrong_tile_message");
            }
        }
    }

    /// <summary>
    /// Flags the tile as a burn source for its column and/or row when the board reports that line
    /// can burn. Both flags can be set on one tile.
    /// </summary>
    public void MarkBurnSourseTile(Tile tile)
    {
        if (Board.Instance.CanBurnColumn(tile.X))
            tile.BurnColumnSourse = true;
        if (Board.Instance.CanBurnRow(tile.Y))
            tile.BurnRowSourse = true;
    }

    /// <summary>
    /// Adds one to every objective whose name equals the object's type name. If two objectives
    /// share that name, both grow.
    /// </summary>
    public void CountObjectToScore(BaseObject obj)
    {
        foreach(var objective in currentLevelAchievments.objectsCondition)
        {
            if(obj.GetTypeName() == objective.name)
            {
                objective.amount++;
            }
        }
    }

    /// <summary>
    /// Subscribed to object tile changes but does nothing.
    /// </summary>
    private void OnObjectTileChanged(BaseObject obj)
    {
    }

    private void OnPlayerMoving()
    {
        
    }

    /// <summary>
    /// The last tile is recorded on every move. The action callback and the deferred check run only
    /// when that tile exists and the level has finished loading.
    /// </summary>
    private void OnPlayerMoved()
    {
        _lastPlayerTile = Player.Instance.GetTile();

        if (_lastPlayerTile != null && !IsLoadingLevel)
        {
            if (PlayerActionCallback != null)
            {
                PlayerActionCallback();
            }

            checkCanBurnLine = true;
        }
    }

    /// <summary>
    /// Central resolution step, run once per request. It returns early whenever something is still
    /// animating; the events raised when that work ends set the flag again, so the pass repeats
    /// until the board is stable. Order matters: pending object actions come first, then line
    /// burns, then one object move, and only then the win or fail decision.
    /// </summary>
    private void CheckCanBurnLine()
    {
        if (gameWasFinished)
            return;

        // wait until burning finishes
        if (Board.Instance.IsRowOrColumnBurning)
            return;

        // wait until all objects finish their states
        if (BaseObject.IsBusyObjects())
            return;

        // Leaves hint mode and restarts the idle counter, because the board is about to change.
        MarkHintTile = false;

        // check(actually burns) if player tries to burn right when step on same tile
        BaseObject nextObj = BaseObject.GetNextObjectNeedAction();
        // Object actions run one by one. When an action leaves objects busy, the pass stops and
        // their StateFinished or Idle events re-queue it.
        while (nextObj != null)
        {
            if (nextObj.PerformNeededAction() && BaseObject.IsBusyObjects())
            {
                return;
            }

            nextObj = BaseObject.GetNextObjectNeedAction();
        }

        // Tile (i,i) sits in column i and row i, so walking the diagonal tests a column and a row
        // per step. Coordinates for which GetTile returns null are skipped.
        for (int i = 0, max = Math.Max(Board.Instance.width, Board.Instance.width); i < max; i++)
        {
            Tile diagonalTile = Board.Instance.GetTile(i, i);
            if(diagonalTile != null)
            {
                if (Board.Instance.CanBurnColumn(diagonalTile.X))
                    Board.Instance.BurnColumn(diagonalTile.X);
                if (Board.Instance.CanBurnRow(diagonalTile.Y))
                    Board.Instance.BurnRow(diagonalTile.Y);
            }
        }

        // A burn was started. OnColumnBurned/OnRowBurned will request the next pass, so the
        // outcome is not judged on a half-burned board.
        if (Board.Instance.IsRowOrColumnBurning)
        {
            return;
        }

        // all objects are to be in stable state
        // time to start perform moves
        nextObj = BaseObject.GetNextMovableObject();
        // At most one object moves per pass. Its state events bring control back here for the next
        // one.
        if (nextObj != null)
        {
            nextObj.PerformMove();
            return;
        }

        // A win is checked before the step limit, so the move that meets the last goal wins even
        // if it also uses the last step. Example: limit 20 plus bonus 3 gives 23; after 23
        // accepted taps the used counter is 23 ≥ 23, so the level ends as OutOfMoves unless the
        // goals were met.
        if (CheckGoalsWorks())
        {
            YouWin();
        }
        else if (levelData.finishLevelUnderNSteps != 0 && currentLevelAchievments.finishLevelUnderNSteps >= levelData.finishLevelUnderNSteps)
        {
            GameOver(FailType.OutOfMoves);
        }
        else if (Board.Instance.MovableTilesCount() < 1)
        {
            // With no movable tile left, a remaining mega-jump is used instead of failing. The
            // avatar gets one move in mega mode and a new pass is requested.
            if (bonusMegajump != 0)
            {
                Player.Instance.SetAvatarModeOnMoves(1);
                AnimatedText.Instance.QueueText(Localization.Get("lbl_char_mega_jump"));

                if (!PlanetEnvironment.Instance.IsPlayingAnimation() && !BaseObject.IsBusyObjects() && !ShipProgressController.Instance.IsProcessing)
                {
                    Board.Instance.MarkMovableTiles(true);//для мегджамп и блоков
                }

                if (RefreshHUD != null)
                {
                    RefreshHUD();
                }

                CheckBurn();

                bonusMegajump--;
            }
            else
            {
                GameOver(FailType.Blocked);
            }
        }
        else
        {
            // && binds tighter than ||, so this reads as (tutorial level 1 or 2 without
            // allowCheckMarkTile) or ship processing. In those cases the tiles are left unmarked.
            if ((levelData.id == 1 || levelData.id == 2) && !TutorialController.Instance.allowCheckMarkTile || ShipProgressController.Instance.IsProcessing)
            {
                return;
            }
            else if (!PlanetEnvironment.Instance.IsPlayingAnimation() && !BaseObject.IsBusyObjects())
            {
                Board.Instance.MarkMovableTiles(true);
            }

            return;
        }

    }

    /// <summary>
    /// A target of 0 means the goal is absent and is skipped. Example: burnNLines target 5 with 4
    /// burned returns false. Objectives are matched by index, so both objectsCondition lists must
    /// keep the order LoadLevel gave them.
    /// </summary>
    public bool CheckGoalsWorks()
    {
        if (levelData.makeNSteps != 0 && currentLevelAchievments.makeNSteps < levelData.makeNSteps)
        {
            return false;
        }

        if (levelData.burnNLines != 0 && currentLevelAchievments.burnNLines < levelData.burnNLines)
        {
            return false;
        }

        if (levelData.earnNPoints != 0 && currentLevelAchievments.earnNPoints < levelData.earnNPoints)
        {
            return false;
        }

        for (int i = 0; i < levelData.objectsCondition.Count; ++i)
        {
            if (currentLevelAchievments.objectsCondition[i].amount < levelData.objectsCondition[i].amount)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A Blocked level opens its popup at once. Every other fail type waits 1 s and opens the
    /// save-me popup. The timer is stopped first, so CheckCanBurnLine and the timeout check are
    /// disabled.
    /// </summary>
    public void GameOver(FailType failType)
    {
        Messenger.Broadcast("OnLevelCompleted");
        StopTimer();

        InitializeAnaliticsData();
        if (failType == FailType.Blocked)
        {
            PopupBlockedShow();
        }
        else
        {
            StartCoroutine(PopupDelaySaveMe(failType, 1));
        }

    }

    /// <summary>
    /// When the tutorial takes over, Win is not called here; ContinueWin resumes it later.
    /// </summary>
    private void YouWin()
    {
        gameFinished = true;
        Board.Instance.HideAllMovableTiles();

        if (TutorialController.Instance.AllowTutorialInYouWin(levelData.id))
        {
            TutorialController.Instance.LevelTutorialTwoFour();
            return;
        }

        Win();

    }

    public void ContinueWin()
    {
        Win();
    }

    /// <summary>
    /// On level 1, WaitPlaingAnimOnWin is not started from here. It runs there only through
    /// StartWaitAnimationOn.
    /// </summary>
    private void Win()
    {
        Messenger.Broadcast("OnLevelCompleted");
        StopTimer();
        
        if (levelData.id != 1)
        {
            StartCoroutine(WaitPlaingAnimOnWin());
        }
    }

    /// <summary>
    /// Calls the win step while wasSpawned is still false, which runs the crystal-spawn phase. It
    /// then sets the flag, so the call made when WaitPlaingAnimOnWin ends runs the cleanup phase.
    /// </summary>
    public void StartWaitAnimationOn()
    {
        FinishedFlyAnimationOnWin();
        wasSpawned = true;
        StartCoroutine(WaitPlaingAnimOnWin());
    }

    /// <summary>
    /// Waits a fixed second on level 1, then polls each frame until the ship process and the planet
    /// animation are both idle before handing over to the ship's win.
    /// </summary>
    private IEnumerator WaitPlaingAnimOnWin()
    {
        if (levelData.id == 1)
            yield return new WaitForSeconds(1);

        while (ShipProgressController.Instance.IsProcessing)
        {
            yield return null;
        }

        while (PlanetEnvironment.Instance.IsPlayingAnimation())
        {
            yield return null;
        }

        ShipProgressController.Instance.Win();
        FinishedFlyAnimationOnWin();
    }

    /// <summary>
    /// First phase (not yet spawned): bonus crystals from unused steps or seconds. Example: step
    /// limit 23, 15 used, movesToCrystals 2 → 8 / 2 = 4, then clamped to 0..maxExtraCrystalsSpawn.
    /// A second limit overrides the step result, and a negative remainder clamps to 0.
    /// </summary>
    public void FinishedFlyAnimationOnWin()
    {
        if (!wasSpawned)
        {

            int maxTimeBonus = 0;
            if (levelData.finishLevelUnderNSteps != 0)
            {
                maxTimeBonus = (levelData.finishLevelUnderNSteps - currentLevelAchievments.finishLevelUnderNSteps) / GameSettings.movesToCrystals;
            }
            if (levelData.finishLevelUnderNSeconds != 0)
            {
                maxTimeBonus = (levelData.finishLevelUnderNSeconds - currentLevelAchievments.finishLevelUnderNSeconds) / GameSettings.secToCrystals;
            }

            maxTimeBonus = Mathf.Clamp(maxTimeBonus, 0, GameSettings.maxExtraCrystalsSpawn);

            StartCoroutine(SpawFinalCrystals(maxTimeBonus));

            // Clearing gameWasFinished re-enables CheckCanBurnLine, so lines completed by the
            // spawned crystals burn when SpawFinalCrystals raises the flag.
            gameWasFinished = false;
            gameFinished = true;
            AnimatedText.Instance.QueueText(Localization.Get("lbl_well_done"));

            Board.Instance.ClearCounterBurnedLines();
        }
        else
        {
            // Second phase: clears the board, then reports completion to analytics, the
            // leaderboard and TapJoyTrigger. HighestLevelComplete only ever grows.
            StartCoroutine(DeleteObjectsAfterWin());
            GameAnalyticsManager.Instance.SubmitProgressEvent(levelData.id, GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, currentLevelAchievments.earnNPoints);
            InitializeAnaliticsData();
            LeaderBoardsManager.Instance.OnAddLevelToLeaderBoard(levelData.id);

            ++GameAnaliticsParametrProcessor.LevelsComplete;
            if (levelData.id > GameAnaliticsParametrProcessor.HighestLevelComplete)
            {
                GameAnaliticsParametrProcessor.HighestLevelComplete = levelData.id;
            }

            if (TapJoyTrigger != null )
            {
                TapJoyTrigger(levelData.id);
            }
        }
    }

    /// <summary>
    /// The popup is a sibling of this controller under the same parent and opens through PopupStack
    /// without a close callback.
    /// </summary>
    private void PopupBlockedShow()
    {
        GameObject popup = NGUITools.AddChild(gameObject.transform.parent.gameObject, blockedPopupPrefab);
        BlockedPopup popupScript = popup.GetComponent<BlockedPopup>();
        popupScript.InitializePopup(levelData, currentLevelAchievments);
        PopupStack.Instance.OpenPopup(popup, null);
    }

    /// <summary>
    /// Polls Time.time, so the delay follows scaled game time and stretches if the game is paused
    /// through timeScale.
    /// </summary>
    private IEnumerator PopupDelaySaveMe(FailType failType, float delay)
    {
        float time = Time.time + delay;
        while (Time.time < time)
        {
            yield return null;
        }

        GameObject popup = NGUITools.AddChild(gameObject.transform.parent.gameObject, saveMePopupPrefab);
        popup.GetComponent<SaveMePopup>().InitializePopup(failType, levelData, currentLevelAchievments);
        PopupStack.Instance.OpenPopup(popup, null);
    }

    /// <summary>
    /// After the delay, the completed view opens. The blockers are removed only once
    /// MainViewManager reports the view change is over.
    /// </summary>
    public IEnumerator PopupDelayCompleted(float delay)
    {
        float time = Time.time + delay;
        while (Time.time < time)
        {
            yield return null;
        }

        MainViewManager.Instance.OnLevelCompletedViewEvent(levelData, currentLevelAchievments);

        StartCoroutine(RefreshBlocker());
    }

    private IEnumerator RefreshBlocker()
    {
        while (MainViewManager.Instance.IsViewChanging)
        {
            yield return null;
        }

        Instance.RemoveBlocker();
    }

    /// <summary>
    /// IsLoadingLevel is set before StopTimer, so StopTimer skips the player avatar, which may not
    /// exist yet. Events raised while the board loads are ignored for the same reason. Bonuses are
    /// written into levelData, the Clone result.
    /// </summary>
    public void LoadLevel(int levelId)
    {
        IsLoadingLevel = true;
        StopTimer();
        RefreshAnalitics();
        HideParticles(); // hide prev lvl particles
        levelData = LevelManager.Instance.GetLevel(levelId).Clone();

        Messenger.Broadcast<int>("LevelLoaded",levelId);        

        bonusMegajump = 0;

        // Bonus seconds apply only to levels with a time limit. Example: a 60 s level with
        // bonusTime 10 becomes 70 s.
        if (levelData.finishLevelUnderNSeconds > 0 //time level
            && PlayersController.Instance.CurrentCharacter != null
            && PlayersController.Instance.CurrentCharacter.characterData.bonusTime != 0)
        {
            levelData.finishLevelUnderNSeconds += PlayersController.Instance.CurrentCharacter.characterData.bonusTime;
            if (GameSettings.debugMode)
            {
                Debug.Log("Added bonus second for player character: " + PlayersController.Instance.CurrentCharacter.characterData.workName);
            }
        }

        // Bonus moves apply only to levels with a step limit.
        if (levelData.finishLevelUnderNSteps > 0
            && PlayersController.Instance.CurrentCharacter != null
            && PlayersController.Instance.CurrentCharacter.characterData.bonusMoves != 0)
        {
            levelData.finishLevelUnderNSteps += PlayersController.Instance.CurrentCharacter.characterData.bonusMoves;
            if (GameSettings.debugMode)
            {
                Debug.Log("Added bonus move for player character: " + PlayersController.Instance.CurrentCharacter.characterData.workName);
            }
        }


        if (PlayersController.Instance.CurrentCharacter != null
            && PlayersController.Instance.CurrentCharacter.characterData.bonusMegaJump != 0)
        {
            bonusMegajump = PlayersController.Instance.CurrentCharacter.characterData.bonusMegaJump;
            Debug.LogWarning("bonusMegaJump :" + PlayersController.Instance.CurrentCharacter.characterData.bonusMegaJump);

            if (GameSettings.debugMode)
            {
                Debug.Log("Added bonus MegaJump for player character: " + PlayersController.Instance.CurrentCharacter.characterData.workName);
            }
        }

        

        // Rotation and flipping happen before the achievements list is built, so the two
        // objectsCondition lists stay in the same order.
        levelData.RandomlyRotateAndFlip();

        currentLevelAchievments = new LevelData();
        // Renames MegaJump to Megajump in levelData itself before cloning. Both lists then use the
        // name that other lookups compare against, such as CountObjectToScore's type name test.
        foreach (var condition in levelData.objectsCondition)
        {
            if(condition.name =="MegaJump")
            {
                condition.name = "Megajump";
            }
            currentLevelAchievments.objectsCondition.Add(condition.Clone());
        }

        // The cloned objectives start at zero, so each amount counts only progress made in this
        // level.
        foreach (var condition in currentLevelAchievments.objectsCondition)
        {
            condition.amount = 0;
        }

        fromLeeftCount = 1;
        fromRightCount = 1;
        fromUpCount = 1;
        fromDowntCount = 1;

        gameWasFinished = false;
        gameFinished = false;

        PlanetEnvironment.Instance.RemoveBlocker();

        if (levelData != null)
            Board.Instance.Load(levelData.board);
        else
            Board.Instance.Create();

        // The player is created only once. Its start tile is drawn again until the player can make
        // at least two steps from it and standing there does not complete a full line.
        if (Player.Instance == null)
        {
            GameObject newPlayer = (GameObject)Instantiate(PlayersController.Instance.ReturnCurrentPlayer());

            Tile desireTile;

            do
            {
                desireTile = Board.Instance.GetRandomFreeWithoutObjectsTile();
            }
            while (!Board.Instance.PlayerCanMoveASetainAmountOfSteps(desireTile, 2) || Board.Instance.PlayerMakesFullLine(desireTile));

            newPlayer.GetComponent<Player>().SetTile(desireTile);
        }
        
        Board.Instance.HideAllMovableTiles();

        if (LevelLoadCallback != null)
        {
            LevelLoadCallback(levelId);
        }

        if (RefreshHUD != null)
        {
            RefreshHUD();
        }
        
        ShowBoard4on4();

        // Moves the player 2000 units away on each axis to hide it until the intro.
        // DelayBeforeTeleportingPlayer later puts it back on the board centre.
        Player.Instance.transform.localPosition += Vector3.one * 2000;

        StartGoalsShow();
        GameAnalyticsManager.Instance.SubmitProgressEvent(levelData.id, GA_Progression.GAProgressionStatus.GAProgressionStatusStart, 0);
        
    }

    private void StartGoalsShow()
    {        
        GameObject popup = NGUITools.AddChild(gameObject.transform.parent.gameObject, startGoalPopup);                   
        StartGoalsPopup popupScript = popup.GetComponent<StartGoalsPopup>();
        popupScript.InitializePopup(levelData);
        PopupStack.Instance.OpenPopup(popup, popupScript.ScaledOut);
    }
    
    /// <summary>
    /// The extra border shows only when both board dimensions are 4 or less.
    /// </summary>
    private void ShowBoard4on4()
    {
        if (Board.Instance.height <= 4 && Board.Instance.width <= 4)
        {
            border4on4.SetActive(true);
        }
        else
        {
            border4on4.SetActive(false);
        }
    }

    /// <summary>
    /// Seconds left. It goes below zero once elapsed time passes the limit, and on levels without a
    /// time limit it is minus the elapsed seconds.
    /// </summary>
    public int GetTime()
    {
        return levelData.finishLevelUnderNSeconds - currentLevelAchievments.finishLevelUnderNSeconds;
    }

    /// <summary>
    /// Called every second by InvokeRepeating from StartTimer. Elapsed seconds are counted on every
    /// level, because analytics and the crystal bonus read them. The tick sound plays each second
    /// from 10 s left; the clamp holds at 0 after the limit. Example: limit 70, elapsed 60 → 10 →
    /// tick.
    /// </summary>
    void IncrementSeconds()
    {
        currentLevelAchievments.finishLevelUnderNSeconds++;
        if (levelData.finishLevelUnderNSeconds != 0 )
        {
            int timeLeft = Mathf.Clamp(levelData.finishLevelUnderNSeconds - currentLevelAchievments.finishLevelUnderNSeconds, 0,levelData.finishLevelUnderNSeconds * 2);
            if (timeLeft <=10)
            {
                ticTacEndEffect.PlayEffect();
            }
        }

        if(MarkHintTile && !Player.Instance.IsMoving)
        {
            ++lastMoveSec;
            ProcessHint();
        }

        if (RefreshHUD != null)
        {
            RefreshHUD();
        }

        // Starts the out-of-time sequence at most once. isProcess blocks a second start, and
        // gameWasFinished blocks it after a win or fail.
        if (levelData.finishLevelUnderNSeconds != 0 
            && !gameWasFinished 
            && !IsInvoking("WaitGameOver") 
            && !isProcess 
            && currentLevelAchievments.finishLevelUnderNSeconds >= levelData.finishLevelUnderNSeconds)
        {
            StartCoroutine(WaitGameOver());
        }
    }

    /// <summary>
    /// Polls every 0.1 s until the player, burns and objects are idle. A final CheckCanBurnLine
    /// runs so that a win reached on the last move still counts. OutOfTime follows only if that
    /// pass did not end the level.
    /// </summary>
    private IEnumerator WaitGameOver()
    {
        isProcess = true;

        while (!Player.Instance.IsAnimationFinished || Board.Instance.IsRowOrColumnBurning || BaseObject.IsBusyObjects() || BaseObject.GetNextObjectNeedAction() != null)
        {
            yield return new WaitForSeconds(0.1f);
        } 

        if (!gameWasFinished)
        {
            CheckCanBurnLine();
        }

        if (!gameWasFinished)
        {
            GameOver(FailType.OutOfTime);
        }

        isProcess = false;
    }

    /// <summary>
    /// Nothing happens for the first two idle seconds. From lastMoveSec 2 on, each call scales one
    /// randomly chosen available tile.
    /// </summary>
    void ProcessHint()
    {
        if (!MarkHintTile)
        {
            return;
        }

        List<Tile> hintTiles = Board.Instance.GetAvailableTiles();
        if (hintTiles == null || hintTiles.Count < 1 || lastMoveSec < 2)
        {
            return;
        }

        if (lastMoveSec == 2)
        {
            hintTiles[UnityEngine.Random.Range(0, hintTiles.Count)].ScaleHint();
            return;
        }

        if(lastMoveSec > 2)
        {
            hintTiles[UnityEngine.Random.Range(0, hintTiles.Count)].ScaleHint();
        }

    }
    

    /// <summary>
    /// Sets gameWasFinished, which disables CheckCanBurnLine and the timeout, and raises both
    /// blockers. The avatar effect is skipped during loading, when the player may not exist.
    /// </summary>
    public void StopTimer()
    {
        lastMoveSec = 0;
        gameWasFinished = true;
        aboveBoardBlocker.SetActive(true);
        aboveHUDBlocker.SetActive(true);
        if (!IsLoadingLevel)
        {
            Player.Instance.SwitchAvatarEffect(false);
        }
        CancelInvoke("IncrementSeconds");
    }

    /// <summary>
    /// The first tick comes after 1 s and then one per second. This is the only place that starts
    /// the timer.
    /// </summary>
    public void StartTimer()
    {
        lastMoveSec = 0;
        gameWasFinished = false;
        aboveBoardBlocker.SetActive(false);
        aboveHUDBlocker.SetActive(false);
        if (!IsLoadingLevel)
        {
            Player.Instance.SwitchAvatarEffect(true);
        }
        InvokeRepeating("IncrementSeconds", 1, 1);
    }

    public void RemoveBlocker()
    {
        aboveBoardBlocker.SetActive(false);
        aboveHUDBlocker.SetActive(false);
    }

    public void CheckBurn()
    {
        checkCanBurnLine = true;
    }

    /// <summary>
    /// Returns true when either list lacks the objective, so an absent goal counts as met.
    /// uncountCurData is subtracted from progress first. Example: current 5, uncount 1, target 4 →
    /// 4 ≥ 4 → true.
    /// </summary>
    public bool AchievedGoalOfObjectIfPresent(string name,int uncountCurData = 0)
    {
        var currObj = currentLevelAchievments.objectsCondition.Find(obj => obj.name == name);
        var levelDataObj = levelData.objectsCondition.Find(obj => obj.name == name);

        if(currObj == null || levelDataObj == null)
        {
            return true;
        }

        if(currObj.amount - uncountCurData>= levelDataObj.amount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only if both the level targets and the current progress hold an objective with this
    /// name.
    /// </summary>
    public bool IsGoalsObjPresent(string name)
    {
        var currObj = currentLevelAchievments.objectsCondition.Find(obj => obj.name == name);
        var levelDataObj = levelData.objectsCondition.Find(obj => obj.name == name);

        if (currObj == null || levelDataObj == null)
        {
            return false;
        }
        return true;
    }



    /// <summary>
    /// The label animates from the old total before the new points are added. Swapping the two
    /// lines would start the animation from the new total.
    /// </summary>
    private void AddToScore(int add)
    {
        scoreLabel.GoContinueAnimation(currentLevelAchievments.earnNPoints, add, 0.2f);
        currentLevelAchievments.earnNPoints += add;
    }

    /// <summary>
    /// Duration and time-to-block are both taken from startTime at the moment of the call.
    /// Remaining moves and lines are clamped to 0..target, so a level without that limit reports 0.
    /// NotLineObjectivesLeft is true when any objective still lacks some amount.
    /// </summary>
    public void InitializeAnaliticsData()
    {
        GameAnaliticsParametrProcessor.LevelNumber = levelData.id;
        GameAnaliticsParametrProcessor.LevelDurationSec = (int)(DateTime.Now - startTime).TotalSeconds;

        GameAnaliticsParametrProcessor.MovesMade = currentLevelAchievments.makeNSteps;
        GameAnaliticsParametrProcessor.LinesBurned = currentLevelAchievments.burnNLines;
        GameAnaliticsParametrProcessor.MovesLeft = Mathf.Clamp(levelData.finishLevelUnderNSteps - currentLevelAchievments.finishLevelUnderNSteps,0,levelData.finishLevelUnderNSteps);
        GameAnaliticsParametrProcessor.LinesLeft = Mathf.Clamp(levelData.burnNLines - currentLevelAchievments.burnNLines,0,levelData.burnNLines);
        bool noNLineObjCondition = true;
        for(int i = 0; i < currentLevelAchievments.objectsCondition.Count; ++i)
        {
            if (levelData.objectsCondition[i].amount - currentLevelAchievments.objectsCondition[i].amount > 0)
            {
                noNLineObjCondition = false;
            }
                
        }
        GameAnaliticsParametrProcessor.NotLineObjectivesLeft = !noNLineObjCondition;
        GameAnaliticsParametrProcessor.UserScore = currentLevelAchievments.earnNPoints;
        GameAnaliticsParametrProcessor.SecToBlocked = (int)(DateTime.Now - startTime).TotalSeconds;
    }

    /// <summary>
    /// Resets the per-level analytics fields. LevelTry, LevelsComplete and HighestLevelComplete are
    /// left untouched.
    /// </summary>
    private void ClearLevelAnaliticsData()
    {
        GameAnaliticsParametrProcessor.LevelNumber = 0;
        GameAnaliticsParametrProcessor.LevelDurationSec = 0;

        GameAnaliticsParametrProcessor.MovesMade = 0;
        GameAnaliticsParametrProcessor.LinesBurned = 0;
        GameAnaliticsParametrProcessor.MovesLeft = 0;
        GameAnaliticsParametrProcessor.LinesLeft = 0;
        GameAnaliticsParametrProcessor.NotLineObjectivesLeft = false;
        GameAnaliticsParametrProcessor.UserScore = 0;
        GameAnaliticsParametrProcessor.SecToBlocked = 0;

        GameAnaliticsParametrProcessor.FirstMegaJump = false;
        GameAnaliticsParametrProcessor.FirstSaveMoves = false;
        GameAnaliticsParametrProcessor.FirstSaveTime = false;

        GameAnaliticsParametrProcessor.SaveMeUsed = 0;

        GameAnaliticsParametrProcessor.FirstMegaJumpCount = 0;
        GameAnaliticsParametrProcessor.FirstSaveMovesCount = 0;
        GameAnaliticsParametrProcessor.FirstSaveTimeCount = 0;

    }

    /// <summary>
    /// Runs at each LoadLevel, so LevelTry counts every start, retries included.
    /// </summary>
    private void RefreshAnalitics()
    {
        startTime = DateTime.Now;

        ++GameAnaliticsParametrProcessor.LevelTry;
        ClearLevelAnaliticsData();
    }

    /// <summary>
    /// 300 points per unused step, or 150 per unused second when the level has no step limit.
    /// Example: 8 steps left → 8 × 30 × 10 = 2400.
    /// </summary>
    private int CountAdditionalScore()
    {
        int result = 0;
        if (levelData.finishLevelUnderNSteps > 0)
        {
            result = Mathf.Clamp(levelData.finishLevelUnderNSteps - currentLevelAchievments.finishLevelUnderNSteps, 0, levelData.finishLevelUnderNSteps) * 30 * 10;
        }
        else if (levelData.finishLevelUnderNSeconds > 0)
        {
            result = Mathf.Clamp(levelData.finishLevelUnderNSeconds - currentLevelAchievments.finishLevelUnderNSeconds, 0, levelData.finishLevelUnderNSeconds) * 15 * 10;
        }
        return result;
    }

    /// <summary>
    /// Adds the bonus score, then flies one particle per crystal from the player to the best tile
    /// for a full line and marks that tile OCCUPIED. An iteration without a tile, or past the pool
    /// or spawn limits, spawns nothing but still counts. At the end a check is requested so the new
    /// full lines burn.
    /// </summary>
    private IEnumerator SpawFinalCrystals(int amountToSpaw = 0)
    {
        tilerEffect.PlayEffect();

        const int N = 6;
        const float maxH = 0.15f;

        HUD.Instance.OnLevelComplete(amountToSpaw);
        AddToScore(CountAdditionalScore());

        int i = 0;
        while (i < amountToSpaw)
        {
            var destination = Board.Instance.GetBestForFullLineTile();

            if (destination != null&& i < GameSettings.maxExtraCrystalsSpawn && i < finalCrystalGlow.Count)
            {
                var particl = GetNextParticle();
                particl.transform.position = Player.Instance.transform.position;
                var distance = (Player.Instance.transform.position - destination.transform.position).magnitude;
                var direction = destination.transform.position - Player.Instance.transform.position;
                Vector3 normal = Vector3.Cross(Vector3.forward, direction);
                normal = normal.normalized;
                // Even and odd crystals bend to opposite sides of the straight path.
                if (i % 2 == 0)
                {
                    normal *= -1;
                }

                particl.gameObject.SetActive(true);
                particl.Play();

                int iter = 1;

                while (iter < N + 1)
                {
                    var part = (float)iter / N;
                    // Side offset per step is g(k-1) − g(k) with g(k) = (2k/N − 1)². After k steps
                    // the total is 1 − (2k/N − 1)², an arc that peaks at the midpoint and returns
                    // to zero. Example, N = 6: k = 3 gives 1 × maxH = 0.15.
                    float deltaH = -Mathf.Pow(part * 2 - 1, 2) + Mathf.Pow(((float)iter - 1) / N * 2 - 1, 2);
                    // Each step moves distance/N along the path, so after N steps the particle
                    // covers the full distance.
                    particl.transform.Translate(direction.normalized / N * distance);
                    particl.transform.Translate(normal * deltaH * maxH);
                    yield return new WaitForSeconds(0.02f);
                    ++iter;
                }

                particl.gameObject.SetActive(false);
                particl.transform.position = SpaceShip.Instance.transform.position;
                destination.State = TileState.OCCUPIED;
            }

            ++i;
        }

        wasSpawned = true;
        checkCanBurnLine = true;
    }

    /// <summary>
    /// Same arc as the crystal spawn, with 15 steps. GetNextParticle advances the counter before
    /// its parity is read, so the side alternates with every particle fired.
    /// </summary>
    public IEnumerator SpawningFlyParticle(Vector3 from, Vector3 to)
    {
        const int N = 15;
        const float maxH = 0.15f;

        var particl = GetNextParticle();
        particl.transform.position = from;
        var distance = (from - to).magnitude;
        var direction = to - from;

        Vector3 normal = Vector3.Cross(Vector3.forward, direction);
        normal = normal.normalized;
        if (lastGlowParticleFired % 2 == 0)
        {
            normal *= -1;
        }

        particl.gameObject.SetActive(true);
        particl.Play();

        int iter = 1;

        while (iter < N + 1)
        {
            var part = (float)iter / N;
            float deltaH = -Mathf.Pow(part * 2 - 1, 2) + Mathf.Pow(((float)iter - 1) / N * 2 - 1, 2);
            particl.transform.Translate(direction.normalized / N * distance);
            particl.transform.Translate(normal * deltaH * maxH);
            yield return new WaitForSeconds(0.02f);
            ++iter;
        }

        particl.gameObject.SetActive(false);
        particl.transform.position = SpaceShip.Instance.transform.position;

        // Hides movable tiles after the flight unless the tutorial allows the ship animation for
        // this level or the final crystals are already spawned.
        if (!TutorialController.Instance.AllowShipAnimation(levelData.id) && !wasSpawned)
        {
            Board.Instance.HideAllMovableTiles();
        }
    }


    /// <summary>
    /// Round-robin over the pool. Example with 3 particles: counter −1 → indices 0, 1, 2, 0, …
    /// Returns null when the pool is empty.
    /// </summary>
    private ParticleSystem GetNextParticle()
    {
        if (finalCrystalGlow.Count == 0)
        {
            return null;
        }

        int nextIndex = ++lastGlowParticleFired;
        nextIndex %= finalCrystalGlow.Count;
        return finalCrystalGlow[nextIndex];
    }

    /// <summary>
    /// Handles one tile per frame: it scores the tile, plays glow (and crystal) particles when the
    /// tile holds objects other than the player or a force field, and removes objects through the
    /// filters. Then it resets wasSpawned and flies the player to the board centre.
    /// </summary>
    private IEnumerator DeleteObjectsAfterWin()
    {
        crystalFinalEffect.PlayEffect();

        List<Tile> tiles = Board.Instance.FindAllTile();

        int i = 0;
        while (i < tiles.Count)
        {
            AddToScore(ScoreCounter.Instance.CountStep(tiles[i], true, false, true));
            
            if (tiles[i].CountObjectsWithout(Player.Filter,ForceField.Filter) > 0)
            {
                if (tiles[i].HasObject(Crystal.Filter))
                {
                    tiles[i].DestroyCrystalParticlePlay();
                }
                tiles[i].GlowParticlePlay();
            }

            tiles[i].RemoveObjectsWithEffect(Player.OppositeFilter, ForceField.OppositeFilter);
            yield return null;
            ++i;
        }

        wasSpawned = false;

        SpaceShip.Instance.PlayLandingParticle(false);

        StartCoroutine(PlayerMoveOnCurveToCenter());
    }

    /// <summary>
    /// Hides the player by moving it 2000 units away and starts the planet's fly-away animation.
    /// </summary>
    public void OnPlayerFliedToShip()
    {
        SpaceShip.Instance.StopLanndingParticle();
        Player.Instance.gameObject.transform.localPosition += Vector3.one * 2000;
        PlanetEnvironment.Instance.PlayFlyAway();
    }

    /// <summary>
    /// Same arc as the particles, with 15 steps, a higher bend of 0.25 and a random side. It ends
    /// in PlayFlyOut.
    /// </summary>
    private IEnumerator PlayerMoveOnCurveToCenter()
    {
        const int N = 15;
        const float maxH = 0.25f;

        Vector3 from = Player.Instance.transform.position;
        Vector3 to = Board.Instance.transform.position;
        var distance = (from - to).magnitude;
        var direction = to - from;

        Vector3 normal = Vector3.Cross(Vector3.forward, direction);
        normal = normal.normalized;
        if (UnityEngine.Random.Range(0, 2) > 0)
        {
            normal *= -1;
        }

        int iter = 1;

        while (iter < N + 1)
        {
            var part = (float)iter / N;
            float deltaH = -Mathf.Pow(part * 2 - 1, 2) + Mathf.Pow(((float)iter - 1) / N * 2 - 1, 2);
            Player.Instance.transform.Translate(direction.normalized / N * distance);
            Player.Instance.transform.Translate(normal * deltaH * maxH);
            yield return new WaitForSeconds(0.02f);
            ++iter;
        }

        Player.Instance.PlayFlyOut();

    }

    /// <summary>
    /// Without an energy label, the intro goes straight to the landing. With one, a second call
    /// while the energy intro runs is ignored.
    /// </summary>
    public void OnAnimationStartLevel()
    {
        if (energyLabel != null)
        {
            if (isStartPLayAnimationInProgress)
            {
                return;
            }
            StartCoroutine(AnimationEnergyLabel());
        }
        else
        {
            OnShipLanded();
        }
    }

    public virtual CallbackHandler onEnergyCallback
    {
        get { return energyCallback; }
        set { energyCallback = value; }
    }

    /// <summary>
    /// Stores the callback before starting the animation. AnimationEnergyScale reads it only after
    /// the clip has played.
    /// </summary>
    public void OnScaleAnimationEnergy(CallbackHandler callbackEnergy)
    {
        onEnergyCallback = callbackEnergy;
        if (energyLabel != null)
        {
            StartCoroutine(AnimationEnergyScale());
        }
    }

    /// <summary>
    /// Waits for the clip length of the label's Animation component, then calls the stored callback
    /// if one is set.
    /// </summary>
    IEnumerator AnimationEnergyScale()
    {
        energyLabel.gameObject.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(energyLabel.gameObject.GetComponent<Animation>().clip.length);
        if (onEnergyCallback != null)
        {
            onEnergyCallback();
        }
    }

    /// <summary>
    /// Takes the level's energy cost one point at a time, writing it into
    /// EnergySystem.currentEnergy. Example: 10 energy, cost 3 → the label shows 9/max, 8/max, 7/max
    /// and the loop stops at 7. A cost of 0 skips the loop.
    /// </summary>
    IEnumerator AnimationEnergyLabel()
    {
        isStartPLayAnimationInProgress = true;
        
        yield return new WaitForSeconds(0.7f);
        
        energyCounter = EnergySystem.Instance.currentEnergy - levelData.energy;

        StartBozonAnimation();

        while (energyCounter != EnergySystem.Instance.currentEnergy)
        {
            energyLabel.text = string.Format("{0}/{1}", --EnergySystem.Instance.currentEnergy, EnergySystem.GetMaxEnergy());
            energyLabelAnimation.Play();
            yield return new WaitForSeconds(energyLabelAnimation.clip.length);
            yield return null;
        }
        yield return null;

        yield return new WaitForSeconds(bozonCopyAnimation.clip.length);
        OnShipLanded();
    }

    /// <summary>
    /// Time-limited levels also replay the timer's appear animation from its first frame.
    /// </summary>
    public void OnShipLanded()
    {
        SpaceShip.Instance.PlayLandingParticle(true);
        StartCoroutine(DelayBeforeTeleportingPlayer());

        if (levelData.finishLevelUnderNSeconds > 0)
        {
            timeAnimator.Play("TimeShow", 0, 0);
            startTimeEffect.PlayEffect();
        }
    }

    /// <summary>
    /// The tween is disabled and reset before its range is set, so it always restarts at alpha 1
    /// and fades to 0 over 0.7 s.
    /// </summary>
    private void StartBozonAnimation()
    {
        bozonTweenAlpha.enabled = false;
        bozonTweenAlpha.ResetToBeginning();
        bozonTweenAlpha.from = 1;
        bozonTweenAlpha.to = 0;
        bozonCopyAnimation.Play();
        bozonTweenAlpha.duration = 0.7f;
        bozonTweenAlpha.enabled = true;
    }

    /// <summary>
    /// After 1 s the hidden player is put on the board centre and plays its landing. Clearing the
    /// flag here allows the next energy intro.
    /// </summary>
    private IEnumerator DelayBeforeTeleportingPlayer()
    {
        yield return new WaitForSeconds(1f);
        Player.Instance.transform.position = Board.Instance.transform.position;
        Player.Instance.PlayLanding();
        isStartPLayAnimationInProgress = false;
    }

    public void OnPlayerLandedToCenter()
    {
        StartCoroutine(DelayBeforeMovingOnCurve());
    }

    /// <summary>
    /// Moves the player from the board centre to its tile in 15 steps. Each step adds sin(α) −
    /// sin(α − δ) to the step length, with α going from −π to π. The additions sum to sin(π) −
    /// sin(−π) = 0, so the speed varies but the total distance is unchanged.
    /// </summary>
    private IEnumerator DelayBeforeMovingOnCurve()
    {
        const int N = 15;
        Vector3 from = Player.Instance.transform.position;
        Vector3 to = Player.Instance.GetTile().transform.position;
        var distance = (from - to).magnitude;
        const float maxH = 0.25f;
        var direction = to - from;

        float alfa = -Mathf.PI;
        const float delta = 2*Mathf.PI / N;

        Vector3 normal = Vector3.Cross(Vector3.forward, direction);
        normal = normal.normalized;
        if (UnityEngine.Random.Range(0, 2) > 0)
        {
            normal *= -1;
        }

        int iter = 1;

        while (iter < N + 1)
        {
            var part = (float)iter / N;
            alfa += delta;
            float deltaH = -Mathf.Pow(part * 2 - 1, 2) + Mathf.Pow(((float)iter - 1) / N * 2 - 1, 2);
            Player.Instance.transform.Translate(direction.normalized / N * (distance + (Mathf.Sin(alfa) - Mathf.Sin(alfa - delta))));
            Player.Instance.transform.Translate(normal * deltaH * maxH);
            yield return new WaitForSeconds(0.02f);
            
            ++iter;
        }

        OnPlayerLanded();

    }

    /// <summary>
    /// IsLoadingLevel is cleared before StartTimer, so StartTimer turns on the avatar effect. The
    /// GoalClosed broadcast comes last, after the timer runs.
    /// </summary>
    private void OnPlayerLanded()
    {
        if (!TutorialController.Instance.MarkTileInStartLevel(levelData.id))
        {
            Board.Instance.HideAllMovableTiles();
        }
        else
        {            
            Board.Instance.RemarkMovableTiles();
        }

        IsLoadingLevel = false;
        StartTimer();

        ShowPlayerBonus();

        Messenger.Broadcast<int>("GoalClosed",levelData.id);

    }

    /// <summary>
    /// Uses the same conditions as LoadLevel, so a bonus is announced only when it was actually
    /// applied.
    /// </summary>
    void ShowPlayerBonus()
    {
        if (levelData.finishLevelUnderNSeconds > 0 //time level
            && PlayersController.Instance.CurrentCharacter != null
            && PlayersController.Instance.CurrentCharacter.characterData.bonusTime != 0)
        {
            AnimatedText.Instance.QueueText(string.Format(Localization.Get("lbl_+y_seconds"),PlayersController.Instance.CurrentCharacter.characterData.bonusTime));
        }

        if (levelData.finishLevelUnderNSteps > 0
            && PlayersController.Instance.CurrentCharacter != null
            && PlayersController.Instance.CurrentCharacter.characterData.bonusMoves != 0)
        {
            AnimatedText.Instance.QueueText(string.Format(Localization.Get("lbl_+x_moves"), PlayersController.Instance.CurrentCharacter.characterData.bonusMoves));
        }
    }

    void HideParticles()
    {
        foreach (var particl in finalCrystalGlow)
        {
            particl.gameObject.SetActive(false);
            particl.transform.position = SpaceShip.Instance.transform.position;
        }
    }




    /// <summary>
    /// Linear search of level tiles by coordinates, which may lie outside the board, such as x =
    /// −1. Returns null when no entry matches.
    /// </summary>
    private TileData GetTileData(List<TileData> tiles, int x, int y)
    {
        return tiles.Find(tileData => (tileData.x == x && tileData.y == y));
    }

    /// <summary>
    /// Refuses tiles that hold something other than a force field or are OCCUPIED. Each entry's
    /// weight is prob × filledPersent / 100, summed against an integer roll 0–99. Example:
    /// filledPersent 50, probs 40 and 60 → 20 and 30; rolls 0–19 pick the first, 20–49 the second,
    /// 50–99 nothing → false.
    /// </summary>
    private bool SetRandomObj(Tile tile, Vector3 objectPositionOffset, string elementName = null)
    {
        if (tile.ObjectsCountWithoutForceField() > 0 || tile.State == TileState.OCCUPIED)
        {
            return false;
        }

        if (levelData.probability == null)
        {
            if (GameSettings.debugMode)
            {
                Debug.Log("Probability data is missing for level " + levelData.id);
            }
            return false;
        }

        var chanceToSpawn = levelData.probability.filledPersent;

        float rnd = UnityEngine.Random.Range(0, 100);
        float delta = 0f;
        foreach (var predict in levelData.probability.objList)
        {
            // With a named element, the first list entry decides the branch. The named object is
            // created unless that entry is Occupied, and the method returns true without any roll.
            if (!string.IsNullOrEmpty(elementName))
            {
                if (predict.name != "Occupied")
                {
                    GameObject curObj;
                    curObj = ObjectManager.Instance.CreateObject(elementName);
                    BaseObject obj = curObj.GetComponent<BaseObject>();
                    // Range with int arguments excludes the maximum: directions 0–2, power 2–4,
                    // and 1–2 for a Shifter.
                    var direct = (BaseObject.ObjectDirection)UnityEngine.Random.Range(0, 3);
                    int power = UnityEngine.Random.Range(2, 5);
                    if (predict.name == "Shifter")
                    {
                        power = UnityEngine.Random.Range(1, 3);
                    }
                    obj.Power = power;
                    obj.Direction = direct;
                    obj.SetTile(tile);

                    // The object starts displaced by the refill offset, and BurnMoveTo slides it
                    // onto its tile.
                    if (objectPositionOffset != Vector3.zero)
                    {
                        obj.transform.localPosition += objectPositionOffset;
                        obj.BurnMoveTo(tile);
                    }
                }
                else if (!Player.Instance.CanMoveTo(tile))
                {
                    BaseObject obj = ObjectManager.Instance.CreateCrystal(tile);
                    if (objectPositionOffset != Vector3.zero)
                    {
                        obj.transform.localPosition += objectPositionOffset;
                        obj.BurnMoveTo(tile);
                    }
                    tile.State = TileState.OCCUPIED;
                }

                return true;
            }

            var curChance = (float)predict.prob * chanceToSpawn / 100f;
            if (curChance <= 0)
            {
                continue;
            }

            delta += curChance;
            if (rnd < delta)
            {
                if (predict.name != "Occupied")
                {
                    GameObject curObj;
                    curObj = ObjectManager.Instance.CreateObject(predict.name);
                    BaseObject obj = curObj.GetComponent<BaseObject>();

                    var direct = (BaseObject.ObjectDirection)UnityEngine.Random.Range(0, 3);
                    int power = UnityEngine.Random.Range(2, 5);
                    if (predict.name == "Shifter")
                    {
                        power = UnityEngine.Random.Range(1, 3);
                    }
                    obj.Power = power;
                    obj.Direction = direct;
                    obj.SetTile(tile);
                    if (objectPositionOffset != Vector3.zero)
                    {
                        obj.transform.localPosition += objectPositionOffset;
                        obj.BurnMoveTo(tile);
                    }
                }
                else if (!Player.Instance.CanMoveTo(tile))
                {
                    BaseObject obj = ObjectManager.Instance.CreateCrystal(tile);
                    if (objectPositionOffset != Vector3.zero)
                    {
                        obj.transform.localPosition += objectPositionOffset;
                        obj.BurnMoveTo(tile);
                    }
                    tile.State = TileState.OCCUPIED;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Total amount still missing over all objectives, each clamped at 0. Example: targets 5 and 3,
    /// progress 2 and 4 → 3 + 0 = 3. It also stores the total in the sum field.
    /// </summary>
    private int SumObjectCondition()
    {
        if(levelData.objectsCondition.Count == 0)
        {
            return 0;
        }
        sum = 0;
        for(int i = 0; i < levelData.objectsCondition.Count; ++i)
        {
            sum +=  Mathf.Clamp(levelData.objectsCondition[i].amount - currentLevelAchievments.objectsCondition[i].amount, 0, levelData.objectsCondition[i].amount);
        }

        if (GameSettings.debugMode)
        {
            Debug.Log("SumObjectCondition: " + sum);
        }

        return sum;
    }

    /// <summary>
    /// Forcing a target object is allowed only once the lines goal is met, few steps or seconds
    /// remain, and enough objective amount is still missing. The −1 lower bound marks a level
    /// without that limit once a step or second has been counted.
    /// </summary>
    private bool IntelegentRandomCheck()
    {
        if (currentLevelAchievments.burnNLines >= levelData.burnNLines)
        {
            movesLeft = Mathf.Clamp(levelData.finishLevelUnderNSteps - currentLevelAchievments.finishLevelUnderNSteps, -1, levelData.finishLevelUnderNSteps * 2);
            timeLeft = Mathf.Clamp(levelData.finishLevelUnderNSeconds - currentLevelAchievments.finishLevelUnderNSeconds, -1, levelData.finishLevelUnderNSeconds * 2);
            if ((movesLeft >= 0 && movesLeft <= GameSettings.intelegentMovesLeft) || (timeLeft > 0 && timeLeft <= GameSettings.intelegentTimeLeft))
            {
                if (SumObjectCondition() >= GameSettings.intelegentObjectiveLeft)
                {
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Picks a random unmet objective and finds its spawn entry; Filler matches by substring,
    /// others by exact name. The name is returned only if the board holds at most
    /// intelegentNonLineObjectOnField objects of that type.
    /// </summary>
    private string GetIntelegentObject()
    {
        targetIndex = 0;
        BetterList<int> unmetConditions = new BetterList<int>();

        for (int i = 0; i < levelData.objectsCondition.Count; ++i)
        {
            if (levelData.objectsCondition[i].amount - currentLevelAchievments.objectsCondition[i].amount > 0)
            {
                unmetConditions.Add(i);
            }
        }

        if (unmetConditions.size == 0)
        {
            return null;
        }

        targetIndex = unmetConditions.size == 1 ? unmetConditions[0] : unmetConditions[UnityEngine.Random.Range(0, unmetConditions.size)];

        if (targetIndex < levelData.objectsCondition.Count)
        {
            ObjectProbabilityData namePredict;
            if (levelData.objectsCondition[targetIndex].name == "Filler")
            {
                namePredict = levelData.probability.objList.Find(p => p.name.Contains(levelData.objectsCondition[targetIndex].name));
            }
            else
            {
                namePredict = levelData.probability.objList.Find(p => p.name == levelData.objectsCondition[targetIndex].name);
            }

            if (namePredict != null)
            {
                if (GameSettings.debugMode)
                {
                    Debug.LogWarning("(Board.Instance.GetAllTileType(" + namePredict.name + "): " + Board.Instance.GetAllTileType(namePredict.name));
                }

                if(Board.Instance.GetAllTileType(namePredict.name) <= GameSettings.intelegentNonLineObjectOnField)
                {
                    return namePredict.name;
                }   
            }
        }

        return null;
    }


    /// <summary>
    /// The refilled row is curAmount − 1 rows in from the top when the burned index is in the upper
    /// half, otherwise from the bottom. A tile gets a random object only while (inserted + 1) /
    /// width × 100 ≤ filledPersent. Example: width 5, 60% → at most 3 objects, or 2 when the edge
    /// row pre-counts one.
    /// </summary>
    private void GenerateTilesInRowWithProbability(int index,int shiftAmount, int curAmount)
    {
        countInserted = 0;
        lastRow = levelData.board.height - 1;

        if (index < levelData.board.height / 2)// if past up row - burn down
        {
            if (index == 0) //first row
                countInserted++;

            if (IntelegentRandomCheck())
            {
                randTile = UnityEngine.Random.Range(0, levelData.board.height);
                nameTargetObject = GetIntelegentObject();
            }
            else
            {
                randTile = -1;
            }

            replace = true;

            for (int i = 0; i < levelData.board.width; i++)// put (0 + (curAmount -1)) becouse fast burned row or line could be much then one in ones
            {
                Tile curTile = Board.Instance.GetTile(i, 0 + (curAmount - 1));

                if (levelData.probability.filledPersent >= ((float)(countInserted + 1) / (float)levelData.board.width * 100) // to chance to add
                    && curTile.CountObjectsWithout(ForceField.Filter, Player.Filter) < 1 // if in this tile alredy is object
                    && !curTile.ToThisIsMoving) // if in that tile someone is moving
                {
                    if (SetRandomObj(curTile, -shiftAmount * Board.Instance.GetRefillOffsetY()))//to count only success added tiles
                    {
                        countInserted++;
                    }
                    // A naturally generated target object cancels the forced insertion for this
                    // row.
                    if (randTile != -1 && !string.IsNullOrEmpty(nameTargetObject)
                        && curTile.GetObjects() != null && curTile.GetObjects().FindAll(p => p.GetTypeName() == nameTargetObject).Count > 0)
                    {
                        if (GameSettings.debugMode)
                        {
                            Debug.LogWarning("Object Collumn Was Instantiate in ROW - 1");
                        }
                        replace = false;
                    }
                }
                // Every tile of the row is scored with the current burn streak, whether or not it
                // got an object.
                AddToScore(ScoreCounter.Instance.CountBurn(curTile, Board.Instance.CounterOfBurnedLine, false));
            }

            // Forced insertion: a random free tile of the row, never the player's, is cleared and
            // gets the target object.
            if (replace && randTile != -1 && !string.IsNullOrEmpty(nameTargetObject))
            {
                replace = false;

                var tile = Board.Instance.GetRandomFreeTile(-1, 0 + (curAmount - 1));

                if (tile == null || Player.Instance.GetTile() == tile)
                {
                    return;
                }
                tile.RemoveObjects();

                GameObject curObj;
                curObj = ObjectManager.Instance.CreateObject(nameTargetObject);
                BaseObject obj = curObj.GetComponent<BaseObject>();
                var direct = (BaseObject.ObjectDirection)UnityEngine.Random.Range(0, 3);
                int power = UnityEngine.Random.Range(2, 5);
                obj.Power = power;
                obj.Direction = direct;
                obj.SetTile(tile);

                if (-shiftAmount * Board.Instance.GetRefillOffsetY() != Vector3.zero)
                {
                    obj.transform.localPosition += -shiftAmount * Board.Instance.GetRefillOffsetY();
                    obj.BurnMoveTo(tile);
                }

                if (GameSettings.debugMode)
                {
                    Debug.LogWarning("Object manual Instantiate in ROW - 1 object: " + nameTargetObject + " it Tile: (" + tile.X + ":" + tile.Y + ").");
                }
            }
        }
        else // if past down row - burn up
        {
            if (index == lastRow) //last row
                countInserted++;

            if (IntelegentRandomCheck())
            {
                randTile = UnityEngine.Random.Range(0, levelData.board.height);
                nameTargetObject = GetIntelegentObject();
            }
            else
            {
                randTile = -1;
            }
            replace = true;

            for (int i = 0; i < levelData.board.width; i++) 
            {
                Tile curTile = Board.Instance.GetTile(i, lastRow - (curAmount - 1));

                if (levelData.probability.filledPersent >= (float)(countInserted + 1) / (float)levelData.board.width * 100 // to chance to add
                    && curTile.CountObjectsWithout(ForceField.Filter, Player.Filter) < 1 // if in this tile alredy is object
                    && !curTile.ToThisIsMoving) // if in that tile someone is moving
                {
                    if (SetRandomObj(curTile, shiftAmount * Board.Instance.GetRefillOffsetY()))//to count only success added tiles
                    {
                        countInserted++;
                    }
                    if (randTile != -1 && !string.IsNullOrEmpty(nameTargetObject)
                        && curTile.GetObjects() != null && curTile.GetObjects().FindAll(p => p.GetTypeName() == nameTargetObject).Count > 0)
                    {
                        if (GameSettings.debugMode)
                        {
                            Debug.LogWarning("Object Collumn Was Instantiate in ROW - 2");
                        }
                        replace = false;
                    }
                }
                AddToScore(ScoreCounter.Instance.CountBurn(curTile, Board.Instance.CounterOfBurnedLine, false));
            }

            if (replace && randTile != -1 && !string.IsNullOrEmpty(nameTargetObject))
            {
                replace = false;

                var tile = Board.Instance.GetRandomFreeTile(-1, lastRow - (curAmount - 1));

                if (tile == null || Player.Instance.GetTile() == tile)
                {
                    return;
                }
                tile.RemoveObjects();

                GameObject curObj;
                curObj = ObjectManager.Instance.CreateObject(nameTargetObject);
                BaseObject obj = curObj.GetComponent<BaseObject>();
                var direct = (BaseObject.ObjectDirection)UnityEngine.Random.Range(0, 3);
                int power = UnityEngine.Random.Range(2, 5);
                obj.Power = power;
                obj.Direction = direct;
                obj.SetTile(tile);

                if (shiftAmount * Board.Instance.GetRefillOffsetY() != Vector3.zero)
                {
                    obj.transform.localPosition += shiftAmount * Board.Instance.GetRefillOffsetY();
                    obj.BurnMoveTo(tile);
                }

                if (GameSettings.debugMode)
                {
                    Debug.LogWarning("Object manual Instantiate in ROW - 2 object: " + nameTargetObject + " it Tile: (" + tile.X + ":" + tile.Y + ").");
                }
            }
        }
    }

    /// <summary>
    /// Column version of the row refill. countInserted and lastColumn are locals here, while
    /// randTile, nameTargetObject and replace are the shared fields.
    /// </summary>
    private void GenerateTilesInColumnWithProbability(int index,int shiftAmount, int curAmount)
    {
        int countInserted = 0;
        int lastColumn = levelData.board.width - 1;
        if (index < levelData.board.width / 2)// if past right side - burn left
        {
            if (index == 0) //starting collumn
                countInserted++;

            if (IntelegentRandomCheck())
            {
                randTile = UnityEngine.Random.Range(0, levelData.board.width);
                nameTargetObject = GetIntelegentObject();
            }
            else
            {
                randTile = -1;
            }
            replace = true;

            for (int i = 0; i < levelData.board.height; i++)// put (0 + (curAmount -1)) becouse fast burned row or line could be much then one in ones
            {
                Tile curTile = Board.Instance.GetTile(0 + (curAmount - 1), i);
                if (levelData.probability.filledPersent >= (float)(countInserted + 1) / (float)levelData.board.height * 100)// to chance to add 
                {
                    if (curTile.CountObjectsWithout(ForceField.Filter, Player.Filter) < 1 // if in this tile alredy is object
                        && !curTile.ToThisIsMoving // if in that tile someone is moving
                        && SetRandomObj(curTile, -shiftAmount * Board.Instance.GetRefillOffsetX()))//to count only success added tiles
                    {
                        countInserted++;
                    }
                    if (randTile != -1 && !string.IsNullOrEmpty(nameTargetObject)
                        && curTile.GetObjects() != null && curTile.GetObjects().FindAll(p => p.GetTypeName() == nameTargetObject).Count > 0)
                    {
                        if (GameSettings.debugMode)
                        {
                            Debug.LogWarning("Object Collumn Was Instantiate in Collumn - 1");
                        }
                        replace = false;
                    }
                }
                AddToScore(ScoreCounter.Instance.CountBurn(curTile, Board.Instance.CounterOfBurnedLine, false));
            }

            if (replace && randTile != -1 && !string.IsNullOrEmpty(nameTargetObject))
            {
                replace = false;

                var tile = Board.Instance.GetRandomFreeTile(0 + (curAmount - 1), -1);

                if (tile == null || Player.Instance.GetTile() == tile)
                {
                    return;
                }
                tile.RemoveObjects();

                GameObject curObj;
                curObj = ObjectManager.Instance.CreateObject(nameTargetObject);
                BaseObject obj = curObj.GetComponent<BaseObject>();
                var direct = (BaseObject.ObjectDirection)UnityEngine.Random.Range(0, 3);
                int power = UnityEngine.Random.Range(2, 5);
                obj.Power = power;
                obj.Direction = direct;
                obj.SetTile(tile);

                if (-shiftAmount * Board.Instance.GetRefillOffsetX() != Vector3.zero)
                {
                    obj.transform.localPosition += -shiftAmount * Board.Instance.GetRefillOffsetX();
                    obj.BurnMoveTo(tile);
                }

                if (GameSettings.debugMode)
                {
                    Debug.LogWarning("Object manual Instantiate in Collumn - 1 object: " + nameTargetObject + " it Tile: (" + tile.X + ":" + tile.Y + ").");
                }
            }
        }
        else
        {
            if (index == lastColumn) //ending collumn
                countInserted++;

            if (IntelegentRandomCheck())
            {
                randTile = UnityEngine.Random.Range(0, levelData.board.width);
                nameTargetObject = GetIntelegentObject();
            }
            else
            {
                randTile = -1;
            }

            replace = true;

            for (int i = 0; i < levelData.board.height; i++)//burn right
            {
                Tile curTile = Board.Instance.GetTile(lastColumn - (curAmount - 1), i);
                if (levelData.probability.filledPersent >= (float)(countInserted + 1) / (float)levelData.board.height * 100 // to chance to add
                    && curTile.CountObjectsWithout(ForceField.Filter, Player.Filter) < 1 // if in this tile alredy is object
                    && !curTile.ToThisIsMoving) // if in that tile someone is moving
                {
                    if (SetRandomObj(curTile, shiftAmount * Board.Instance.GetRefillOffsetX()))//to count only success added tiles
                    {
                        countInserted++;
                    }
                    if (randTile != -1 && !string.IsNullOrEmpty(nameTargetObject)
                        && curTile.GetObjects() != null && curTile.GetObjects().FindAll(p => p.GetTypeName() == nameTargetObject).Count > 0)
                    {
                        if (GameSettings.debugMode)
                        {
                            Debug.LogWarning("Object Collumn Was Instantiate in Collumn - 2");
                        }
                        replace = false;
                    }
                }
                AddToScore(ScoreCounter.Instance.CountBurn(curTile, Board.Instance.CounterOfBurnedLine, false));
            }
        }
        // Placed after the if/else, but in the left-half case the inner block has already cleared
        // replace or returned. This block therefore acts only for the right-half refill.
        if (replace && randTile != -1 && !string.IsNullOrEmpty(nameTargetObject))
        {
            replace = false;

            var tile = Board.Instance.GetRandomFreeTile(lastColumn - (curAmount - 1), -1);

            if (tile == null || Player.Instance.GetTile() == tile)
            {
                return;
            }
            tile.RemoveObjects();

            GameObject curObj;
            curObj = ObjectManager.Instance.CreateObject(nameTargetObject);
            BaseObject obj = curObj.GetComponent<BaseObject>();
            var direct = (BaseObject.ObjectDirection)UnityEngine.Random.Range(0, 3);
            int power = UnityEngine.Random.Range(2, 5);
            obj.Power = power;
            obj.Direction = direct;
            obj.SetTile(tile);

            if (shiftAmount * Board.Instance.GetRefillOffsetX() != Vector3.zero)
            {
                obj.transform.localPosition += shiftAmount * Board.Instance.GetRefillOffsetX();
                obj.BurnMoveTo(tile);
            }

            if (GameSettings.debugMode)
            {
                Debug.LogWarning("Object manual Instantiate in Collumn - 2 object: " + nameTargetObject + " it Tile: (" + tile.X + ":" + tile.Y + ").");
            }
        }
    }

    /// <summary>
    /// Checks the next off-board column in level data: x = −fromLeeftCount on the left, lastColumn
    /// + fromRightCount on the right. Example: width 6 → the first right refill reads x = 6, the
    /// next x = 7. Any occupied tile or tile with objects there means the column can be copied.
    /// </summary>
    private bool ColumnCouldBeAdded(int index)
    {

        int lastColumn = levelData.board.width - 1;
        int calculateEnds = 0;

        List<TileData> calculateTiles = levelData.board.tiles;

        if (index < levelData.board.width / 2) // if past left side - burn right
        {
            for (int i = 0; i < levelData.board.height; i++)
            {
                TileData tileData = GetTileData(calculateTiles, 0 - fromLeeftCount, i);
                if(tileData == null)
                {
                    continue;
                }
                if (tileData.state == TileState.OCCUPIED || tileData.objects.Count > 0)
                {
                    calculateEnds += 1;
                }
            }
        }
        else // if past right side - burn left
        {
            for (int i = 0; i < levelData.board.height; i++)
            {
                TileData tileData = GetTileData(calculateTiles, lastColumn + fromRightCount, i);
                if (tileData == null)
                {
                    continue;
                }
                if (tileData.state == TileState.OCCUPIED || tileData.objects.Count > 0)
                {
                    calculateEnds += 1;
                }
            }
        }

        if (calculateEnds > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Row version: y = −fromDowntCount for the upper half, lastRow + fromUpCount for the lower
    /// half.
    /// </summary>
    private bool RowCouldBeAdded(int index)
    {
        int lastRow = levelData.board.height - 1;
        int calculateEnds = 0;

        List<TileData> calculateTiles = levelData.board.tiles;


        if (index < levelData.board.height / 2)// if past up height - burn down 
        {
            for (int i = 0; i < levelData.board.width; i++)
            {
                TileData tileData = GetTileData(calculateTiles, i, 0 - fromDowntCount);
                if (tileData == null)
                {
                    continue;
                }
                if (tileData.state == TileState.OCCUPIED || tileData.objects.Count > 0)
                {
                    calculateEnds += 1;
                }
            }
        }
        else // if past down height - burn up
        {
            for (int i = 0; i < levelData.board.width; i++)
            {
                TileData tileData = GetTileData(calculateTiles, i, lastRow + fromUpCount);
                if (tileData == null)
                {
                    continue;
                }
                if (tileData.state == TileState.OCCUPIED || tileData.objects.Count > 0)
                {
                    calculateEnds += 1;
                }
            }
        } 

        if (calculateEnds > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Copies the prepared off-board column into the vacated board column. Tiles that already hold
    /// objects or have something moving onto them are kept, but every tile is scored. The side
    /// counter then advances. Without such a column, random generation fills it instead.
    /// </summary>
    public void PrefillColumn(int burnedIndex,int shiftAmount, int curAmount)
    {

        int lastColumn = levelData.board.width - 1;

        if (ColumnCouldBeAdded(burnedIndex))
        {
            List<TileData> generatedTiles = levelData.board.tiles;

            // mirror prefill

            if (burnedIndex < levelData.board.width / 2) // if past left side - burn right
            {
                for (int i = 0; i < levelData.board.height; i++)// put (0 + (curAmount -1)) becouse fast burned row or line could be much then one in ones
                {
                    Tile curTile = Board.Instance.GetTile(0 + (curAmount - 1), i);
                    TileData curTileData = GetTileData(generatedTiles, 0 - fromLeeftCount, i);
                    if (curTileData != null 
                        && curTile.CountObjectsWithout(ForceField.Filter, Player.Filter) < 1 // if in this tile alredy is object
                        && !curTile.ToThisIsMoving) // if in that tile someone is moving
                    { 
                        curTile.Load(curTileData, -shiftAmount * Board.Instance.GetRefillOffsetX());
                    }
                    AddToScore(ScoreCounter.Instance.CountBurn(curTile, Board.Instance.CounterOfBurnedLine, false));
                }
                fromLeeftCount++;
            }
            else // if past right side - burn left
            {
                for (int i = 0; i < levelData.board.height; i++)//burn right
                {
                    Tile curTile = Board.Instance.GetTile(lastColumn - (curAmount - 1), i);
                    TileData curTileData = GetTileData(generatedTiles, lastColumn + fromRightCount, i);
                    if (curTileData != null 
                        && curTile.CountObjectsWithout(ForceField.Filter, Player.Filter) < 1 // if in this tile alredy is object
                        && !curTile.ToThisIsMoving) // if in that tile someone is moving
                    {
                        curTile.Load(curTileData, shiftAmount * Board.Instance.GetRefillOffsetX());
                    }

                    AddToScore(ScoreCounter.Instance.CountBurn(curTile, Board.Instance.CounterOfBurnedLine, false));
                }
                fromRightCount++;
            }

        }
        else
        {
            GenerateTilesInColumnWithProbability(burnedIndex, shiftAmount,curAmount);
        }

        if (RefreshHUD != null)
        {
            RefreshHUD();
        }
    }

    /// <summary>
    /// Row counterpart of PrefillColumn. It advances fromDowntCount or fromUpCount after copying.
    /// </summary>
    public void PrefillRow(int burnedIndex, int shiftAmount, int curAmount)
    {
        int lastRow = levelData.board.height - 1;

        if (RowCouldBeAdded(burnedIndex) )
        {
            List<TileData> generatedTiles = levelData.board.tiles;

            if (burnedIndex < levelData.board.height / 2)// if past up height - burn down 
            {
                for (int i = 0; i < levelData.board.width; i++)
                {
                    Tile curTile = Board.Instance.GetTile(i, 0 + (curAmount - 1));
                    TileData curTileData = GetTileData(generatedTiles, i, 0 - fromDowntCount);
                    if (curTileData != null
                        && curTile.CountObjectsWithout(ForceField.Filter, Player.Filter) < 1 // if in this tile alredy is object
                        && !curTile.ToThisIsMoving) // if in that tile someone is moving
                    {
                        curTile.Load(curTileData, -shiftAmount * Board.Instance.GetRefillOffsetY());
                    }
                    AddToScore(ScoreCounter.Instance.CountBurn(curTile, Board.Instance.CounterOfBurnedLine, false));
                }
                fromDowntCount++;
            }
            else // if past down height - burn up
            {
                for (int i = 0; i < levelData.board.width; i++)
                {
                    Tile curTile = Board.Instance.GetTile(i, lastRow - (curAmount - 1));
                    TileData curTileData = GetTileData(generatedTiles, i, lastRow + fromUpCount);
                    if (curTileData != null
                        && curTile.CountObjectsWithout(ForceField.Filter, Player.Filter) < 1 // if in this tile alredy is object
                        && !curTile.ToThisIsMoving) // if in that tile someone is moving
                    {
                        curTile.Load(curTileData, shiftAmount * Board.Instance.GetRefillOffsetY());
                    }

                    AddToScore(ScoreCounter.Instance.CountBurn(curTile, Board.Instance.CounterOfBurnedLine, false));
                }
                fromUpCount++;
            }
        }
        else
        {
            GenerateTilesInRowWithProbability(burnedIndex, shiftAmount,curAmount);
        }

        if (RefreshHUD != null)
        {
            RefreshHUD();
        }
    }

    

    /// <summary>
    /// Each burned column counts one line, ticks the HUD Lines goal, updates achievements and
    /// requests the next pass.
    /// </summary>
    private void OnColumnBurned(int burnedIndex)
    {
        Instance.currentLevelAchievments.burnNLines++;

        if (RefreshHUD != null)
        {
            RefreshHUD();
        }

        TickLinesGoal();

        SetAchievementsAfterBurnLine();

        checkCanBurnLine = true;
    }

    private void OnRowBurned(int burnedIndex)
    {
        Instance.currentLevelAchievments.burnNLines++;

        if (RefreshHUD != null)
        {
            RefreshHUD();
        }

        TickLinesGoal();

        SetAchievementsAfterBurnLine();

        // During a tutorial, the next pass after a row burn is requested only when AllowBurn
        // permits it for this level.
        if (!TutorialController.Instance.IsTutorial || TutorialController.Instance.AllowBurn(Instance.levelData.id))
        {
            checkCanBurnLine = true;
        }
    }

    /// <summary>
    /// LongBurn counts burns made while the streak is 5 or more. ThickLongBurn counts every burn
    /// once the level has 25 lines, and BurnNumber counts every burn.
    /// </summary>
    private void SetAchievementsAfterBurnLine()
    {
        if(Board.Instance.CounterOfBurnedLine >= 5)
        {
            AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.LongBurn, 1);
        }

        if (currentLevelAchievments.burnNLines >= 25)
        {
            AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.ThickLongBurn, 1);
        }

        

        AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.BurnNumber, 1);
    }

    /// <summary>
    /// Finds the HUD goal named Lines and updates its label. Levels without that goal are skipped.
    /// </summary>
    private void TickLinesGoal()
    {
        var lineGoalGO = HUD.Instance.goals.Find(obj => obj.GetComponent<GoalWithoutCheckVisualize>().Name == "Lines");
        if(lineGoalGO == null)
        {
            return;
        }
        var lineGoal = lineGoalGO.GetComponent<GoalWithoutCheckVisualize>();
        if (lineGoal != null)
        {
            lineGoal.TickLabelAndCheck();
        }
    }

    /// <summary>
    /// Object events are ignored during loading. Otherwise they only defer a check to the next
    /// Update.
    /// </summary>
    private void OnObjectIdle(BaseObject obj)
    {
        if (IsLoadingLevel)
        {
            return;
        }

        checkCanBurnLine = true;
    }

    private void OnStateFinished(BaseObject obj)
    {
        if (IsLoadingLevel)
        {
            return;
        }

        checkCanBurnLine = true;
    }

    private void OnObjectRemoved()
    {
        if (IsLoadingLevel)
        {
            return;
        }

        checkCanBurnLine = true;
    }
}
