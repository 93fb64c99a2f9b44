/*
 * Runs scripted, step-by-step tutorials for the level ids registered in Start, each started when a
 * "GoalClosed" message arrives with that id, unless PlayerPrefs marks the tutorial as done. A
 * chain moves forward through popups that take the next step as their callback, through
 * Player.PlayerMovedCallback and GameController.onCorrectTileClick handlers that unsubscribe
 * themselves, and through coroutines that poll PlanetEnvironment until its animation ends. The
 * steps toggle shared flags such as targetTile, allowedPause and the per-level mark and allow
 * fields. Board, HUD and GameController code read those flags through the public Allow* queries.
 * The DisableAllCallback* methods detach the handlers and reset the flags when a level loads, the
 * tutorial is closed or the component is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Maps a level id to the first step of its tutorial chain; it is filled in Start, so a
    /// GoalClosed message arriving before Start has run finds no entries and only flushes queued
    /// popups.
    /// </summary>
    private Dictionary<int, Action> listLevelForTutorial = new Dictionary<int, Action>();
    /// <summary>
    /// Returned by AllowShipAnimation for level 2; the level-2 chain clears it at its start, and
    /// LevelTutorialTwoFour and OnDisable set it back to true.
    /// </summary>
    private bool allowAnimationLevelTwo = true;
    /// <summary>
    /// Set by LevelTutorialTwoFive once the level-2 win-screen step is done; while it is false,
    /// AllowTutorialInYouWin(2) returns true.
    /// </summary>
    private bool showThisTwoTutorial;
    private Tile tileTest;
    /// <summary>
    /// Player tile recorded just before a guided move; LevelTutorialOneFive averages it with the
    /// new tile to place its popup between the two.
    /// </summary>
    private Tile previousTile;
    /// <summary>
    /// Goal widget found in LevelTutorialTwoOne and reused by LevelTutorialTwoFourTwo, so that
    /// coroutine needs the level-2 chain to have run first in this session.
    /// </summary>
    private GameObject hud;
    /// <summary>
    /// True while a registered chain is in progress; LevelLoaded clears it first, the last step of
    /// a chain clears it, and OnDisable clears it too.
    /// </summary>
    private bool isTutorial;
    public bool IsTutorial
    {
        get { return isTutorial; }
    }
    /// <summary>
    /// Tile the current step wants the player to reach; the Allow* queries compare the tile being
    /// tested against it, and null means no step is pointing anywhere.
    /// </summary>
    private Tile targetTile;
    public Tile TargetTile
    {
        get { return targetTile; }
    }
    static TutorialController _instance;
    public static TutorialController Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // The first instance becomes the singleton, and any later copy destroys its own
        // GameObject, so Instance keeps referring to the first one.
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    void Start()
    {
        // Keys are the ids sent with GoalClosed; key 4 starts LevelFiveTutorial, key 6 starts
        // LevelSevenStart and key 11 starts LevelTwelveStart.
        listLevelForTutorial.Add(1, LevelTutorialOne);
        listLevelForTutorial.Add(2, LevelTutorialTwo);
        listLevelForTutorial.Add(4, LevelFiveTutorial);
        listLevelForTutorial.Add(6, LevelSevenStart);
        listLevelForTutorial.Add(11, LevelTwelveStart);
    }

    void OnEnable()
    {
        // GoalClosed with a level id is what starts a tutorial, and OnLevelCompleted clears the
        // queue of info popups.
        Messenger.AddListener<int>("GoalClosed", LevelLoaded);
        Messenger.AddListener("OnLevelCompleted", LevelCompleted);
    }

    void OnDisable()
    {
        // Handlers are detached before the listeners are removed, so no Player or GameController
        // event reaches tutorial steps while the component is disabled.
        CloseTutorial();
        Messenger.RemoveListener<int>("GoalClosed", LevelLoaded);
        Messenger.RemoveListener("OnLevelCompleted", LevelCompleted);
        isTutorial = false;
        StopCoroutine(LevelTutorialOneNine());
        // Resetting these flags makes the level-2 win-screen step and ship animation start from
        // their defaults after the component is enabled again.
        showThisTwoTutorial = false;
        allowAnimationLevelTwo = true;
    }

    public void OnLevelComplete()
    {
        PopupStack.Instance.ClosePopup();
    }

    /// <summary>
    /// Public exit from any tutorial: it closes the popup, the square and the circle, stops every
    /// coroutine this component is running (the level 1, 2 and 12 polling loops), and then detaches
    /// all step handlers through CloseTutorial.
    /// </summary>
    public void OnCloseTutorial()
    {
        PopupStack.Instance.ClosePopup();
        PopupStack.Instance.CloseSquareTutorial();
        PopupStack.Instance.CloseTutorialCircle();
        StopAllCoroutines();
        StopCoroutine(LevelTutorialOneNine());
        StopCoroutine(LevelTutorialTwoFourTwo());
        StopCoroutine(LevelTutorialTwelveThree());
        CloseTutorial();
    }

    private void CloseTutorial()
    {
        // The broadcast lets other listeners drop their tutorial hooks, and DisableAllCallback
        // then detaches this class's own handlers and resets the per-level flags.
        Messenger.Broadcast("DisableCallbackForTutorial");
        DisableAllCallback();

        // The null check lets this run from OnDisable even when no PopupStack instance exists.
        if (PopupStack.Instance != null)
        {
            PopupStack.Instance.CloseTutorialCircle();
            PopupStack.Instance.ClosePopup();
        }
    }

    private void DisableAllCallback()
    {
        // Every level's cleanup runs because callers don't know which chain was active; removing a
        // delegate that was never added has no effect in C#.
        DisableAllCallbackFirstLevel();
        DisableAllCallbackFiveLevel();
        DisableAllCallbackTwoLevel();
        DisableAllCallbackSevenLevel();
    }

    /// <summary>
    /// Steps clear this while an explanation that must be read is showing, and set it again once
    /// the player is free to act.
    /// </summary>
    private bool allowedPause = true;
    public bool AllowShowPause()
    {
        // Pause is offered only when the current step allows it and the player is not in the
        // middle of a move.
        return allowedPause && !Player.Instance.IsMoving;
    }

    private void LevelLoaded(int levelID)
    {
        // State left from the previous level is reset before the new id is checked, so a target or
        // hand change from an earlier level never carries over.
        isTutorial = false;
        showThisTwoTutorial = false;
        changeTarget = false;
        DisableAllCallbackFirstLevel();
        // Stopping by string name matches the string-based StartCoroutine in LevelTutorialOneEght.
        StopCoroutine("LevelTutorialOneNine");

        if (GameSettings.debugMode)
        {
            Debug.LogWarning("LevelLoading Comleted" + levelID);
        }
        // For example, id 3 has no entry and only shows queued info popups, while id 6 starts its
        // chain unless "TutorialLevel_6" is already 1.
        if (listLevelForTutorial.ContainsKey(levelID))
        {
            // This class saves only ids 6 and 11, so levels 1, 2 and 4 replay their tutorial on
            // every load unless the key is set somewhere else; on this early return, queued info
            // popups stay in the queue.
            if (PlayerPrefs.GetInt("TutorialLevel_" + levelID, 0) == 1)
            {
                return;
            }
            isTutorial = true;
            allowedPause = true;
            // Handlers are detached again so a chain always starts with nothing from an earlier
            // run still subscribed.
            DisableAllCallback();
            // DynamicInvoke calls the stored Action with no arguments, starting that level's first
            // step.
            listLevelForTutorial[levelID].DynamicInvoke();
        }
        else
        {
            ShowOtherTutorialPopup();
        }
    }

    public bool MarkTileInStartLevel(int levelId)
    {
        // Levels 1, 2 and 4 return false, and every other level id returns true.
        if (levelId == 1 || levelId == 2 || levelId == 4)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Opened by LevelSevenStart and closed by LevelSevenFive, so arrows and moves on level 6 are
    /// gated only while that chain runs.
    /// </summary>
    private bool levelSevenAllowShowArrow = false;
    public bool AllowShowArrow(int levelId, Tile current)
    {
        // Levels 1 and 2 follow their mark flags, which steps drop to false around
        // MarkMovableTiles calls and then restore.
        if (levelId == 1)
        {
            return markMovableTileFirstLevel;
        }
        if (levelId == 2)
        {
            return markMovableTileSecondLevel;
        }
        // On levels 4 and 6, the current target tile itself never gets an arrow; every other level
        // falls through to false.
        if (levelId == 4 && current != targetTile)
        {
            return true;
        }
        if (levelId == 6 && current != targetTile)
        {
            return levelSevenAllowShowArrow;
        }

        return false;
    }

    /// <summary>
    /// Move gate for level 4, read by AllowMoveToTile(int, Tile); each level-4 step closes it, and
    /// clicking the highlighted tile opens it.
    /// </summary>
    private bool allowTileFiveLevel = true;
    /// <summary>
    /// Result for non-target tiles on level 2; LevelTutorialTwoSearchTarget opens it.
    /// </summary>
    private bool allowTileTwoLevel = false;
    /// <summary>
    /// Steps set this to false while they call MarkMovableTiles, so AllowShowArrow(1, …) hides
    /// arrows during that marking, and then set it back to true.
    /// </summary>
    private bool markMovableTileFirstLevel = true;
    private bool markMovableTileSecondLevel = false;
    /// <summary>
    /// Counts the player's free moves on level 2; the third move starts the first guided step.
    /// </summary>
    private int incrementMoveLvTwo = 0;
    /// <summary>
    /// Cleared while a highlight square waits for one specific click and set again when that click
    /// arrives; other classes read it.
    /// </summary>
    public bool allowCheckMarkTile = true;

    public bool AllowMoveToTille(int levelId, Tile current)
    {
        // Levels 1 and 4 allow every tile except the target, and level 6 allows non-target tiles
        // only while its chain has the arrow flag open.
        if (levelId == 1 && (current != targetTile))
        {
            return true;
        }
        // On level 2, a non-null target falls through to false, while other tiles follow
        // allowTileTwoLevel; before LevelTutorialTwoSearchTarget runs, every tile on level 2
        // returns false.
        if (levelId == 2)
        {
            if (current != targetTile || targetTile == null)
            {
                return allowTileTwoLevel;
            }
        }
        if (levelId == 4 && (current != targetTile))
        {
            return true;
        }
        if (levelId == 6 && (current != targetTile))
        {
            return levelSevenAllowShowArrow;
        }
        return false;
    }

    public bool AllowMoveToTile(int levelId, Tile current)
    {
        // Only level 4 is gated here; every other level returns true.
        if (levelId == 4)
        {
            return allowTileFiveLevel;
        }
        return true;
    }

    public bool AllowShowArrow(int levelId)
    {
        // Returns false for every level id.
        return false;
    }

    public bool DeniedShowNextArrow(int levelId)
    {
        // True for levels 1 and 2, false for all others.
        if (levelId == 1 || levelId == 2)
        {
            return true;
        }
        return false;
    }

    public bool AllowShowHand(int levelId)
    {
        // The hand is shown on levels 1, 2 and 6.
        if (levelId == 1)
        {
            return true;
        }
        if (levelId == 2)
        {
            return true;
        }
        if (levelId == 6)
        {
            return true;
        }
        return false;
    }

    public bool AllowShowHint(int levelId)
    {
        // Hints are shown on levels 1, 2 and 4.
        if (levelId == 1)
        {
            return true;
        }
        if (levelId == 2)
        {
            return true;
        }
        if (levelId == 4)
        {
            return true;
        }
        return false;
    }

    public bool AllowTutorial(int levelId)
    {
        if (levelId == 1 || levelId == 2 || levelId == 4)
        {
            return true;
        }
        return false;
    }

    public bool AllowTutorialInYouWin(int levelId)
    {
        // True only on level 2 before LevelTutorialTwoFive has run since the component was last
        // enabled.
        if (levelId == 2 && showThisTwoTutorial == false)
        {
            return true;
        }
        return false;
    }

    public bool AllowHandForLevel(int levelId)
    {
        // The hand is allowed on levels 1, 2, 4 and 6.
        if (levelId == 1 || levelId == 2 || levelId == 4 || levelId == 6)
        {
            return true;
        }
        return false;
    }

    public bool AllowShipAnimation(int levelId)
    {
        // Level 1 always plays the ship animation, and level 2 plays it only when
        // allowAnimationLevelTwo is set.
        if (levelId == 1)
        {
            return true;
        }
        if (levelId == 2)
        {
            return allowAnimationLevelTwo;
        }
        return false;
    }

    private void SaveTutorialProgress(int levelId)
    {
        // Writes the flag that LevelLoaded checks; PlayerPrefs.Save writes it to disk now rather
        // than on quit.
        PlayerPrefs.SetInt("TutorialLevel_" + levelId, 1);
        PlayerPrefs.Save();
    }

    private void LevelCompleted()
    {
        // On every level except id 1 the top popup is closed, and the queued info popups are
        // always dropped, so any not yet shown are lost.
        if (GameController.Instance.levelData.id != 1)
        {
            PopupStack.Instance.ClosePopup();
        }
        tutorialShowPopup.Clear();
    }


    public bool withAnimationHand(int levelId)
    {
        // True only for level 4.
        if (levelId == 4)
        {
            return true;
        }
        return false;
    }

    private void DisableAllCallbackFirstLevel()
    {
        // Detaches every level-1 move and click handler and leaves markMovableTileFirstLevel at
        // its resting value of true.
        Player.PlayerMovedCallback -= LevelTutorialOneFive;
        Player.PlayerMovedCallback -= LevelTutorialOneSix;
        Player.PlayerMovedCallback -= LevelTutorialOneSeven;
        GameController.Instance.onCorrectTileClick -= CloseTutorialRow;
        markMovableTileFirstLevel = true;
    }

    //---------------------------------------------- First Level tutorial 
    private void LevelTutorialOne()
    {
        // Level 1 shows three popups the player taps through (the player, the ship, and the
        // crystal at (4,4)), then three guided moves to (3,1), (1,2) and (2,4), each moved forward
        // by Player.PlayerMovedCallback; pause stays blocked during the opening popups.
        allowedPause = false;
        Board.Instance.MarkMovableTiles(true);
        if (GameSettings.debugMode) Debug.LogWarning("Start tutorial for fisrst level - 1, part -1");

        // The first Player found in the scene anchors the opening popup.
        Player currentPlayer = GameObject.FindObjectsOfType<Player>()[0];
        if (currentPlayer == null)
        {
            return;
        }

        // LevelTutorialOneSecond is passed as the next step, so this part moves forward when the
        // popup is dismissed rather than through gameplay.
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_one_one"), new Vector3(0, -250, 0), currentPlayer.transform.position, true, 950, true, LevelTutorialOneSecond, false);
    }

    private void LevelTutorialOneSecond()
    {
        allowedPause = false;
        if (GameSettings.debugMode) Debug.LogWarning("Start tutorial for fisrst level - 1, part - 2");
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_one_two"), new Vector3(0, -100, 0), SpaceShip.Instance.transform.position, true, 1000, true, LevelTutorialOneTheerd, false);
    }

    private void LevelTutorialOneTheerd()
    {
        allowedPause = false;
        if (GameSettings.debugMode) Debug.LogWarning("Start tutorial for fisrst level - 1, part - 3");
        List<Crystal> listCrystal = Board.Instance.GetObjects<Crystal>();
        // The popup is anchored on the crystal whose tile is at board coordinates (4,4).
        Vector3 crystalposition = listCrystal.Find(p => p.GetTile().X == 4 && p.GetTile().Y == 4).transform.position;
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_one_three"), new Vector3(0, 300), crystalposition, true, 1000, true, LevelTutorialOneFour, false);
    }

    private void LevelTutorialOneFour()
    {
        allowedPause = true;
        if (GameSettings.debugMode) Debug.LogWarning("Start tutorial for fisrst level - 1, part - 4");
        List<Tile> tilesMove = Board.Instance.GetMoveCanDo();
        // GetMoveCanDo lists the tiles reachable right now; the target is (3,1) among them, or
        // null if that tile can't be reached.
        targetTile = tilesMove.Find(p => p.X == 3 && p.Y == 1);
        previousTile = Player.Instance.GetTile();
        markMovableTileFirstLevel = false;
        Board.Instance.MarkMovableTiles(true);
        markMovableTileFirstLevel = true;
        // The next step runs after the player's next move, not when a popup is dismissed.
        Player.PlayerMovedCallback += LevelTutorialOneFive;
        PopupStack.Instance.CloseTutorialCircle();
        if (targetTile == null)
        {
            return;
        }
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_one_five"), new Vector3(0, -150), targetTile.transform.position, false, 750, false);
    }

    private void LevelTutorialOneFive()
    {
        allowedPause = false;
        // Unsubscribing first keeps later moves from running this step again.
        Player.PlayerMovedCallback -= LevelTutorialOneFive;
        // Midpoint between the tile just left and the tile reached; for example, positions (0,0,0)
        // and (2,0,0) give (1,0,0).
        Vector3 centerBettweenTile = (Player.Instance.GetTile().transform.position + previousTile.transform.position) / 2;
        PopupStack.Instance.ClosePopup();

        if (targetTile == null)
        {
            return;
        }
        markMovableTileFirstLevel = false;
        Board.Instance.MarkMovableTiles(true, true);
        markMovableTileFirstLevel = true;
        // LevelTutorialOneFiveSecond is passed as the next step, so this popup is dismissed by
        // tapping before the next guided move begins.
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_one_six"), new Vector3(0, -150), centerBettweenTile, true, 1350, true, LevelTutorialOneFiveSecond, false);
    }

    private void LevelTutorialOneFiveSecond()
    {
        PopupStack.Instance.ClosePopup();
        if (GameSettings.debugMode) Debug.LogWarning("Start tutorial for fisrst level - 1, part - 5");
        if (previousTile == null)
        {
            return;
        }
        List<Tile> tilesMove = Board.Instance.GetMoveCanDo();
        // The second guided target is (1,2); the move onto it triggers LevelTutorialOneSix.
        targetTile = tilesMove.Find(p => p.X == 1 && p.Y == 2);
        markMovableTileFirstLevel = false;
        Board.Instance.MarkMovableTiles(true, true);
        markMovableTileFirstLevel = true;
        Player.PlayerMovedCallback += LevelTutorialOneSix;

        if (previousTile == null)
        {
            return;
        }
        allowedPause = true;
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_one_seven"), Vector3.zero, targetTile.transform.position, false, 750, false);
    }

    private void LevelTutorialOneSix()
    {       
        // Kept false until CloseTutorialRow runs on the correct tile click, so the click-checking
        // code that reads it waits for that click.
        allowCheckMarkTile = false;
        PopupStack.Instance.ClosePopup();
        if (GameSettings.debugMode) Debug.LogWarning("Start tutorial for fisrst level - 1, part - 6");
        Player.PlayerMovedCallback -= LevelTutorialOneSix;
        List<Tile> tilesMove = Board.Instance.GetMoveCanDo();
        // The third guided target is (2,4), shown with a highlight square as well as a popup.
        targetTile = tilesMove.Find(p => p.X == 2 && p.Y == 4);
        markMovableTileFirstLevel = false;
        Board.Instance.MarkMovableTiles(true, true);
        Player.PlayerMovedCallback += LevelTutorialOneSeven;

        if (targetTile == null)
        {
            return;
        }
        allowedPause = false;
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_one_eight"), new Vector3(0, 450), targetTile.transform.position, false, 750, false);
        PopupStack.Instance.ActivateTutorialSqare(true, targetTile, true, false);
        // CloseTutorialRow restores allowCheckMarkTile and removes the square on the correct
        // click, then unsubscribes itself.
        GameController.Instance.onCorrectTileClick += CloseTutorialRow;
        markMovableTileFirstLevel = true;
    }

    private void CloseTutorialRow()
    {
        allowCheckMarkTile = true;
        GameController.Instance.onCorrectTileClick -= CloseTutorialRow;
        PopupStack.Instance.CloseSquareTutorial();
    }
    private void LevelTutorialOneSeven()
    {
        // Runs after the third guided move and reuses the (2,4) target as the popup anchor;
        // dismissing the popup moves on to LevelTutorialOneEght.
        Player.PlayerMovedCallback -= LevelTutorialOneSeven;
        PopupStack.Instance.ClosePopup();
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_one_nine"), new Vector3(0, -570), targetTile.transform.position, false, 750, true, LevelTutorialOneEght, false);
    }

    private void LevelTutorialOneEght()
    {
        PopupStack.Instance.ClosePopup();
        ShipProgressController.Instance.PlayFillerAnimation(false);
        allowedPause = false;
        // Started by string name so the string-based StopCoroutine in LevelLoaded can halt it.
        StartCoroutine("LevelTutorialOneNine");
    }

    IEnumerator LevelTutorialOneNine()
    {
        while (true)
        {
            // Checks every 0.2 s and finishes the chain once the planet animation is no longer
            // playing; if no animation is running at the first check, it finishes right away.
            yield return new WaitForSeconds(0.2f);
            if (!PlanetEnvironment.Instance.IsPlayingAnimation())
            {
                LevelTutorialOneTen();
                yield break;
            }
        }
    }
    private void LevelTutorialOneTenClose()
    {
        
    }
    private void LevelTutorialOneTen()
    {
        // Ends the level-1 chain: the popup closes, isTutorial clears, pause is allowed again, and
        // GameController starts its wait animation.
        PopupStack.Instance.ClosePopup();
        isTutorial = false;
        GameController.Instance.StartWaitAnimationOn();
        allowedPause = true;
        
    }


    //---------------------------------------------- Second Level tutorial 
    private void DisableAllCallbackTwoLevel()
    {
        // Detaches the level-2 move and click handlers, sets the move counter back to 0, and
        // closes the gates that the level-2 steps open.
        Player.PlayerMovedCallback -= LevelTutorialTwoFiveOne;
        GameController.Instance.onCorrectTileClick -= LevelTutorialTwoClosePopup;
        Player.PlayerMovedCallback -= LevelTutorialTwoSearchTarget;
        GameController.Instance.onCorrectTileClick -= LevelTwoThreeClosePopup;
        GameController.Instance.onCorrectTileClick -= LevelTutorialFourClosePopup;
        incrementMoveLvTwo = 0;
        allowTileTwoLevel = false;
        markMovableTileSecondLevel = false;
        allowCheckMarkTile = true;
    }

    private void LevelTutorialTwo()
    {
        DisableAllCallbackTwoLevel();

        if (GameSettings.debugMode)
        {
            Debug.LogWarning("Start tutorial for second level");
        }
        // The chain starts directly with the goal-widget popup.
        LevelTutorialTwoOne();
    }

    private void LevelTutorialTwoOne()
    {
        // Level 2 shows popups on the goal widget and the moves label, lets the player make three
        // free moves, and then runs guided moves that each wait for the planet animation; the
        // win-screen part starts separately from LevelTutorialTwoFour.
        allowedPause = false;
        // The ship animation stays off on level 2 until LevelTutorialTwoFour turns it back on.
        allowAnimationLevelTwo = false;
        // Picks the first HUD goal that has a GoalWithoutCheckVisualize component; the later
        // win-screen popup anchors on it again.
        hud = HUD.Instance.goals.Find(obj =>
        {
            return obj.GetComponent<GoalWithoutCheckVisualize>() != null;
        });
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_two_one"), new Vector3(0, 480), hud.transform.position, false, 750, true, LevelTutorialTwoSecond, false);
        PopupStack.Instance.TutorialCircle(true, (hud.transform.position), 750, true);
    }

    private void LevelTutorialTwoSecond()
    {
        PopupStack.Instance.ClosePopup();
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_two_two"), new Vector3(0, 330), HUD.Instance.time_movesResultLabel.transform.position, true, 750, true, LevelTutorialTwoTheard, false);
    }

    private void LevelTutorialTwoTheard()
    {
        // After the two popups the player moves freely, and LevelTutorialTwoFiveOne counts those
        // moves.
        allowedPause = true;
        PopupStack.Instance.CloseTutorialCircle();
        Board.Instance.MarkMovableTiles(true);
        Player.PlayerMovedCallback += LevelTutorialTwoFiveOne;
        incrementMoveLvTwo = 0;
    }

    public void LevelTutorialTwoFour()
    {
        // Public entry used once level 2 is won: it plays the filler animation, starts the
        // win-screen coroutine, stops the step-three coroutine by name, and clears the target so
        // ChangeTargetForHand returns false.
        ShipProgressController.Instance.PlayFillerAnimation(true);
        StartCoroutine(LevelTutorialTwoFourTwo());
        StopCoroutine("LevelTutorialTwoFiveThree");
        allowAnimationLevelTwo = true;
        targetTile = null;
    }

    private void LevelTutorialTwoFiveOne()
    {
        // Moves 1 and 2 only increase the counter; move 3 runs the guided step and unsubscribes,
        // so it fires once.
        incrementMoveLvTwo++;
        if (incrementMoveLvTwo == 3)
        {
            allowCheckMarkTile = false;
            allowedPause = false;
            Player.PlayerMovedCallback -= LevelTutorialTwoFiveOne;
            List<Tile> tilesMove = Board.Instance.GetMoveCanDo();
            // The first reachable tile becomes the target, so at least one tile must be reachable
            // at this point.
            targetTile = tilesMove[0];
            markMovableTileSecondLevel = false;
            Board.Instance.MarkMovableTiles(true);
            markMovableTileSecondLevel = true;
            Vector3 centerBettweenTile = (Player.Instance.GetTile().transform.position + tilesMove[0].transform.position) / 2;
            PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_two_four"), new Vector3(0, 500), centerBettweenTile, false, 1350, false, CloseFiveTutorialPopup, false);
            // Two handlers react to the correct click: one closes the popup and starts the wait
            // coroutine, and the other removes the square.
            GameController.Instance.onCorrectTileClick += LevelTutorialTwoClosePopup;
            PopupStack.Instance.ActivateTutorialSqare(true, targetTile, false, true);
            GameController.Instance.onCorrectTileClick += LevelTutorialTwoCorrectTileClick;
        }
    }

    private void LevelTutorialTwoCorrectTileClick()
    {
        // It unsubscribes itself, and each later level-2 step subscribes it again alongside its
        // own square.
        GameController.Instance.onCorrectTileClick -= LevelTutorialTwoCorrectTileClick;
        PopupStack.Instance.CloseSquareTutorial();
    }

    private void LevelTutorialTwoClosePopup()
    {
        GameController.Instance.onCorrectTileClick -= LevelTutorialTwoClosePopup;
        PopupStack.Instance.ClosePopup();
        PopupStack.Instance.CloseTutorialCircle();
        StartCoroutine(LevelTutorialTwoFiveTwo());
        // Setting this after StartCoroutine is early enough, because the coroutine yields one
        // frame before it first reads the flag.
        startAnimation = false;
        allowedPause = false;
    }

    private bool startAnimation = false;
    /// <summary>
    /// Waits frame by frame until the planet animation has started and then stopped, because
    /// startAnimation latches the first frame the animation is seen; if the animation has already
    /// ended before the first check, it keeps waiting until another one plays.
    /// </summary>
    IEnumerator LevelTutorialTwoFiveTwo()
    {
        while (true)
        {
            yield return null;
            if (PlanetEnvironment.Instance.IsPlayingAnimation())
            {
                startAnimation = true;
            }
            if (startAnimation && !PlanetEnvironment.Instance.IsPlayingAnimation())
            {
                List<Tile> tilesMove = Board.Instance.GetMoveCanDo();
                targetTile = tilesMove[0];
                Vector3 targetPosition = targetTile.transform.position;
                markMovableTileSecondLevel = false;
                Board.Instance.MarkMovableTiles(true, true);
                markMovableTileSecondLevel = true;
                PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_two_five"), new Vector3(0, 500), targetPosition, true, 1600, false, CloseFiveTutorialPopup, false);
                GameController.Instance.onCorrectTileClick += LevelTwoThreeClosePopup;
                // The player's next move retargets the hand through LevelTutorialTwoSearchTarget.
                Player.PlayerMovedCallback += LevelTutorialTwoSearchTarget;
                PopupStack.Instance.ActivateTutorialSqare(true, targetTile, true, true);
                GameController.Instance.onCorrectTileClick += LevelTutorialTwoCorrectTileClick;
                allowCheckMarkTile = true;
                yield break;
            }
        }
    }

    private void LevelTutorialTwoSearchTarget()
    {
        // After that move the target becomes (0,3), or null if it can't be reached, the non-target
        // tiles on level 2 unlock, and the hand is told to change target.
        Player.PlayerMovedCallback -= LevelTutorialTwoSearchTarget;
        List<Tile> tilesMove = Board.Instance.GetMoveCanDo();
        targetTile = tilesMove.Find(p => p.X == 0 && p.Y == 3);
        allowTileTwoLevel = true;
        changeTarget = true;
    }

    private void LevelTwoThreeClosePopup()
    {
        GameController.Instance.onCorrectTileClick -= LevelTwoThreeClosePopup;
        PopupStack.Instance.ClosePopup();
        PopupStack.Instance.CloseTutorialCircle();
        // Started by string name so LevelTutorialTwoFour can stop it with the string overload.
        StartCoroutine("LevelTutorialTwoFiveThree");
        startAnimation = false;
    }

    private bool changeTarget = false;
    public bool ChangeTargetForHand(int levelID)
    {
        // True only on level 2, from LevelTutorialTwoSearchTarget until the next step starts, and
        // only while a target exists.
        if (levelID == 2 && changeTarget && targetTile != null)
        {
            return true;
        }
        return false;
    }

    public bool AllowBurn(int levelId)
    {
        // True only for level 2.
        if (levelId == 2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same wait for the animation to start and then stop as LevelTutorialTwoFiveTwo; if
    /// no (0,3) target was found, it ends without showing a popup.
    /// </summary>
    IEnumerator LevelTutorialTwoFiveThree()
    {
        while (true)
        {
            yield return null;
            if (PlanetEnvironment.Instance.IsPlayingAnimation())
            {
                startAnimation = true;
            }
            if (startAnimation && !PlanetEnvironment.Instance.IsPlayingAnimation())
            {
                changeTarget = false;
                if (targetTile != null)
                {
                    Vector3 centerBettweenPlayerTarget = (Player.Instance.GetTile().transform.position + targetTile.transform.position) / 2;
                    markMovableTileSecondLevel = false;
                    Board.Instance.MarkMovableTiles(true, true);
                    markMovableTileSecondLevel = true;
                    PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_two_six"), new Vector3(0, 500), centerBettweenPlayerTarget, true, 1350, false, CloseFiveTutorialPopup, false);
                    GameController.Instance.onCorrectTileClick += LevelTutorialFourClosePopup;
                    PopupStack.Instance.ActivateTutorialSqare(true, targetTile, true, true);
                    GameController.Instance.onCorrectTileClick += LevelTutorialTwoCorrectTileClick;
                }
                yield break;
            }
        }
    }

    private void LevelTutorialFourClosePopup()
    {
        GameController.Instance.onCorrectTileClick -= LevelTutorialFourClosePopup;
        PopupStack.Instance.ClosePopup();
        // After the last guided click the target is cleared, so the level-2 target comparisons no
        // longer match any tile.
        targetTile = null;
        PopupStack.Instance.CloseTutorialCircle();
    }

    IEnumerator LevelTutorialTwoFourTwo()
    {
        while (true)
        {
            yield return null;
            // Waits until the planet animation and the ship progress processing have both
            // finished, then points at the goal widget; dismissing the popup runs
            // LevelTutorialTwoFive.
            if (!PlanetEnvironment.Instance.IsPlayingAnimation() && !ShipProgressController.Instance.IsProcessing)
            {
                allowedPause = false;

                PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_two_three"), new Vector3(0, 480), hud.transform.position, true, 750, true, LevelTutorialTwoFive, false);
                yield break;
            }
        }
    }

    private void LevelTutorialTwoFive()
    {
        // Marks the win-screen tutorial as shown and hands control back to
        // GameController.ContinueWin.
        allowedPause = true;
        showThisTwoTutorial = true;
        PopupStack.Instance.CloseTutorialCircle();
        GameController.Instance.ContinueWin();
    }

    //---------------------------------------------- Five Level tutorial 

    private void DisableAllCallbackFiveLevel()
    {
        // Detaches the three level-4 move handlers; the click handler on a target tile detaches
        // itself when that tile is clicked.
        Player.PlayerMovedCallback -= LevelFiveTutorialTwo;
        Player.PlayerMovedCallback -= LevelFiveTutorialThree;
        Player.PlayerMovedCallback -= LevelFiveTutorialFour;
    }

    private void LevelFiveTutorial()
    {
        // Level 4 makes three guided moves to (1,4), (3,3) and (1,2); each move is locked until
        // the highlighted tile is clicked.
        allowedPause = false;
        allowTileFiveLevel = false;
        LevelFiveTutorialOne();
    }

    private void LevelFiveTutorialOne()
    {
        allowedPause = true;
        if (GameSettings.debugMode) Debug.LogWarning("Start tutorial for fisrst level - 5, part - 1");
        List<Tile> tilesMove = Board.Instance.GetMoveCanDo();
        targetTile = tilesMove.Find(p => p.X == 1 && p.Y == 4);
        previousTile = Player.Instance.GetTile();
        Board.Instance.MarkMovableTiles(true);
        Player.PlayerMovedCallback += LevelFiveTutorialTwo;
        // Clicking the target calls the parameterless AllowMoveToTile, which unsubscribes itself
        // and opens the gate, so AllowMoveToTile(4, …) becomes true for the next move.
        targetTile.onClick += AllowMoveToTile;
        PopupStack.Instance.CloseTutorialCircle();
        if (targetTile == null)
        {
            return;
        }
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_five_one"), new Vector3(0, 500), targetTile.transform.position, false, 750, false, CloseFiveTutorialPopup, false);
    }

    private void AllowMoveToTile()
    {
        targetTile.onClick -= AllowMoveToTile;
        allowTileFiveLevel = true;
    }

    private void LevelFiveTutorialTwo()
    {
        // Each step closes the gate again, so the new target must be clicked before the player can
        // move.
        allowTileFiveLevel = false;
        PopupStack.Instance.ClosePopup();
        Player.PlayerMovedCallback -= LevelFiveTutorialTwo;
        if (GameSettings.debugMode) Debug.LogWarning("Start tutorial for fisrst level - 5, part - 2");
        List<Tile> tilesMove = Board.Instance.GetMoveCanDo();
        // The second target is (3,3), and the next step listens for the move onto it.
        targetTile = tilesMove.Find(p => p.X == 3 && p.Y == 3);
        previousTile = Player.Instance.GetTile();
        Board.Instance.MarkMovableTiles(true);
        Player.PlayerMovedCallback += LevelFiveTutorialThree;
        targetTile.onClick += AllowMoveToTile;
        PopupStack.Instance.CloseTutorialCircle();
        if (targetTile == null)
        {
            return;
        }
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_five_two"), new Vector3(0, 500), targetTile.transform.position, false, 750, false, CloseFiveTutorialPopup, false);
    }

    private void LevelFiveTutorialThree()
    {
        allowTileFiveLevel = false;
        PopupStack.Instance.ClosePopup();
        Player.PlayerMovedCallback -= LevelFiveTutorialThree;
        if (GameSettings.debugMode) Debug.LogWarning("Start tutorial for fisrst level - 5, part - 3");
        List<Tile> tilesMove = Board.Instance.GetMoveCanDo();
        // The third target is (1,2); the move onto it ends the chain in LevelFiveTutorialFour.
        targetTile = tilesMove.Find(p => p.X == 1 && p.Y == 2);
        previousTile = Player.Instance.GetTile();
        Board.Instance.MarkMovableTiles(true);
        Player.PlayerMovedCallback += LevelFiveTutorialFour;
        targetTile.onClick += AllowMoveToTile;
        PopupStack.Instance.CloseTutorialCircle();
        if (targetTile == null)
        {
            return;
        }
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_five_three"), new Vector3(0, 500), targetTile.transform.position, false, 750, false, CloseFiveTutorialPopup, false);
    }

    private void LevelFiveTutorialFour()
    {
        allowTileFiveLevel = false;
        Player.PlayerMovedCallback -= LevelFiveTutorialFour;
        PopupStack.Instance.ClosePopup();
        allowedPause = true;
        // Ends the level-4 chain without saving progress, so it runs again on the next load of
        // that level.
        isTutorial = false;
    }

    /// <summary>
    /// Passed as the next-step callback in many popups; because its body is empty, dismissing those
    /// popups moves nothing forward, and the step waits for a move or a click instead.
    /// </summary>
    private void CloseFiveTutorialPopup()
    {
    }

    //-------------------------------12 --------------------
    private void LevelTwelveStart()
    {
        // Level 11 stops the timer, shows two time-bonus popups, then shows an Alien_3 info popup;
        // dismissing that one saves progress and restarts the timer.
        allowedPause = false;
        GameController.Instance.StopTimer();
        LevelTwelveOne();
    }

    private void LevelTwelveOne()
    {
        LevelTwelveTwo();
    }

    private void LevelTwelveTwo()
    {
        // Both time-bonus popups use the same title key and differ only in their description key.
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_twelve_one"), new Vector3(0, 180), HUD.Instance.time_movesResultLabel.transform.position, true, 750, true, LevelTwelveTwoPart, false, null, "Bonus_Time", Localization.Get("const_tut_twelve_one_desc"));
    }
    private void LevelTwelveTwoPart()
    {
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_twelve_one"), new Vector3(0, 180), HUD.Instance.time_movesResultLabel.transform.position, true, 750, true, LevelTwelveFourPart, false, null, "Bonus_Time", Localization.Get("const_tut_twelve_two_desc"));
    }

    private void LevelTwelveFourPart()
    {
        PopupStack.Instance.CloseTutorialCircle();
        // This overload takes a BaseObject looked up by name and shows its info popup, with
        // LevelTwelveFour as the next step.
        PopupStack.Instance.OpenTutorialPopup(ObjectManager.Instance.GetBaseObjectByName("Alien_3"), new Vector3(0, 500, 0), false, true, LevelTwelveFour);
    }

    IEnumerator LevelTutorialTwelveThree()
    {
        while (true)
        {
            // Checks every 0.5 s; for example, a GetTime() of 41 keeps waiting, while 40 stops the
            // timer and shows the popup. OnCloseTutorial halts it.
            yield return new WaitForSeconds(0.5f);
            if (GameController.Instance.GetTime() <= 40)
            {
                allowedPause = false;
                GameController.Instance.StopTimer();
                PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_tut_twelve_one"), new Vector3(0, 180), HUD.Instance.time_movesResultLabel.transform.position, true, 750, true, LevelTwelveFour, false, null, "Bonus_Time", Localization.Get("const_tut_twelve_two_desc"));
                yield break;
            }
        }
    }

    private void LevelTwelveFour()
    {
        // Saving under id 11 makes LevelLoaded skip this chain on later loads; the timer restarts
        // and any queued info popups are shown.
        SaveTutorialProgress(11);
        allowedPause = true;
        PopupStack.Instance.CloseTutorialCircle();
        GameController.Instance.StartTimer();
        ShowOtherTutorialPopup();
    }

    //-------------------------------Six Level Tutorial--------------------

    private void LevelSevenStart()
    {
        // Level 6 shows an Alien_1 intro popup unless one was already recorded, then two guided
        // moves to (3,2) and (2,0); the arrow flag opened here gates arrows and moves on level 6.
        allowedPause = true;
        levelSevenAllowShowArrow = true;
        LevelSevenOne();
    }

    private void DisableAllCallbackSevenLevel()
    {        
        // Detaches the level-6 move handlers and the correct-click handler.
        Player.PlayerMovedCallback -= LevelSevenFour;        
        GameController.Instance.onCorrectTileClick -= LevelSevenThree;
        Player.PlayerMovedCallback -= LevelSevenFive;
    }

    private void LevelSevenOne()
    {
        isTutorial = true;
        Dictionary<string, int> objects = BaseObject.GetAllTutorialInfo();
        // A key present in the tutorial info means the Alien_1 popup was already shown, so the
        // chain goes straight to the first guided move.
        if (!objects.ContainsKey("Alien_1"))
        {
            PopupStack.Instance.OpenTutorialPopup(ObjectManager.Instance.GetBaseObjectByName("Alien_1"), new Vector3(0, 500, 0), false, true, LevelSevenTwo);
        }
        else
        {
            LevelSevenTwo();
        }
    }

    private void LevelSevenTwo()
    {
        PopupStack.Instance.ClosePopup();
        // If (3,2) can't be reached, the chain stops here and keeps the flags that LevelSevenStart
        // set.
        targetTile = Board.Instance.GetMoveCanDo().Find(p => p.X == 3 && p.Y == 2);
        if (targetTile == null)
        {
            return;
        }
        allowedPause = false;
        Vector3 centerBettweenPlayerTarget = (Player.Instance.GetTile().transform.position + targetTile.transform.position) / 2;
        Board.Instance.MarkMovableTiles(true, true);
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_alien_1_name"), new Vector3(0, 500, 0), centerBettweenPlayerTarget, true, 1500, false, CloseFiveTutorialPopup, false, null, "Alien_1", Localization.Get("const_tut_six_one_title"));
        GameController.Instance.onCorrectTileClick += LevelSevenThree;
        // A correct click closes the popup, and the move itself runs the next step.
        Player.PlayerMovedCallback += LevelSevenFour;
    }

    private void LevelSevenThree()
    {
        PopupStack.Instance.CloseTutorialCircle();
        GameController.Instance.onCorrectTileClick -= LevelSevenThree;
        PopupStack.Instance.ClosePopup();
    }



    private void LevelSevenFour()
    {
        Player.PlayerMovedCallback -= LevelSevenFour;
        // The second target is (2,0), with a circle added around the midpoint between the player
        // and the target.
        targetTile = Board.Instance.GetMoveCanDo().Find(p => p.X == 2 && p.Y == 0);
        if (targetTile == null)
        {
            return;
        }
        allowedPause = false;
        Vector3 centerBettweenPlayerTarget = (Player.Instance.GetTile().transform.position + targetTile.transform.position) / 2;
        Board.Instance.MarkMovableTiles(true, true);
        PopupStack.Instance.OpenTutorialPopup(Localization.Get("const_alien_1_name"), new Vector3(0, 500, 0), centerBettweenPlayerTarget, true, 1500, false, CloseFiveTutorialPopup, false, null, "Alien_1", Localization.Get("const_tut_six_one_title"));
        PopupStack.Instance.TutorialCircle(true, centerBettweenPlayerTarget, 1500, true);
        GameController.Instance.onCorrectTileClick += LevelSevenThree;
        Player.PlayerMovedCallback += LevelSevenFive;
    }

    private void LevelSevenFive()
    {
        Player.PlayerMovedCallback -= LevelSevenFive;
        // Saving under id 6 keeps the chain from running again; closing the arrow flag means
        // AllowShowArrow and AllowMoveToTille return false on level 6.
        SaveTutorialProgress(6);
        levelSevenAllowShowArrow = false;
        isTutorial = false;
        allowedPause = true;
        ShowOtherTutorialPopup();
    }

    /// <summary>
    /// Info popups queued to be shown later; ShowOtherTutorialPopup empties the queue after showing
    /// them, and LevelCompleted empties it without showing them.
    /// </summary>
    private List<TutorialShowPopup> tutorialShowPopup = new List<TutorialShowPopup>();
    public void OpenTutorialPopupAfterLanding(BaseObject baseObject, Vector3 position)
    {
        // Only queues the request; it is shown when a level without a registered tutorial loads,
        // or at the end of the level 6 and 11 chains.
        tutorialShowPopup.Add(new TutorialShowPopup(baseObject, position));
    }

    private void ShowOtherTutorialPopup()
    {
        // Opens one info popup per queued entry that has an object, discards entries with a null
        // object, and then clears the queue.
        if (tutorialShowPopup.Count == 0)
        {
            return;
        }
        foreach (TutorialShowPopup pop in tutorialShowPopup)
        {
            if (pop.baseObjectForInfo != null)
            {
                PopupStack.Instance.OpenTutorialPopup(pop.baseObjectForInfo, pop.positionBaseObjInfo, false, false, null);
            }
        }
        tutorialShowPopup.Clear();
    }

    /// <summary>
    /// Holds the object and position for one deferred info popup.
    /// </summary>
    private class TutorialShowPopup
    {
        public BaseObject baseObjectForInfo;
        public Vector3 positionBaseObjInfo;
        public TutorialShowPopup()
        {

        }
        public TutorialShowPopup(BaseObject baseObject, Vector3 position)
        {
            baseObjectForInfo = baseObject;
            positionBaseObjInfo = position;
        }
    }
}
