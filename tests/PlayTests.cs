/*
 * Plays whole levels of the game in-process through Play, the way a player would. Each test builds
 * its own Play, opens a level from the map and its start popup, then taps or drags tiles, fires
 * button handlers with "call", and moves time forward with "wait". It checks engine singletons
 * (GameController, Board, EnergySystem, LevelStateManager), the text that "show" returns, and
 * values written to PlayerPrefs. Helpers are layered: Open navigates to a level, Play also waits
 * for the landing, and Sandbox empties level 9. Put, Occupy and Jump then build a position and
 * make moves, and Where, Occupied and Alpha read the result back.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using Dir = BaseObject.ObjectDirection;

// Playing a level: opened from the map and its level start popup as a player does, then played by
// touching tiles and the buttons of the HUD, popups and views.
public class PlayTests
{
    /// <summary>
    /// Reads GameController.Instance on every access, so it always refers to whichever controller
    /// is live after Play.Start has reset the engine.
    /// </summary>
    static GameController Game
    {
        get { return GameController.Instance; }
    }

    /// <summary>
    /// Every coordinate pair in these tests goes through here. The pairs are always given to the
    /// board as (x, y), in that order.
    /// </summary>
    static Tile At(int x, int y)
    {
        return Board.Instance.GetTile(x, y);
    }

    // Opens the level from the map (on a restart after the levels before it were passed) and
    // presses play.
    static void Open(Play play, int level)
    {
        // Level 1 is opened on the game as it stands. Any later level first needs its predecessors
        // recorded and the program restarted.
        if (level > 1)
        {
            // Marks levels 1 to level-1 as passed. For level 9 that is levels 1 through 8.
            for (int i = 1; i < level; i++)
            {
                LevelStateManager.Instance.SetState(i, NodeState.PASSED);
            }
            LevelStateManager.Instance.SetUnlocked(level);
            // Characte_2's unlock view (level 10) was seen before.
            PlayerPrefs.SetInt("Characte_2_show", 1);
            // Play.Start keeps the PlayerPrefs file, so the restarted game loads the level states
            // written just above. Without the restart, the map would still show the fresh-game
            // state.
            play.Start();
        }
        // These three commands must run in this order: the map has to be showing before its node
        // can be tapped, and the start popup exists only after the tap.
        play.Do("call MainScreenView.OnPlayEvent");
        play.Do("tap Node " + level);
        play.Do("call LevelStartPopup.OnClickButton");
    }

    // Opens the level and waits for the landing, closing the first-sight popups of its objects.
    static void Play(Play play, int level)
    {
        Open(play, level);
        // Nine seconds covers the start-goals popup and the landing; level start tests check that
        // the loading flag is cleared by then.
        play.Do("wait 9");
        // Each object type on a level can open its own first-sight popup, so popups are closed
        // until none is left.
        while (UnityEngine.Object.FindObjectOfType<TutorialPopup>() != null)
        {
            play.Do("call TutorialPopup.SM_ClosePopup");
        }
    }

    // Level 9 with its board cleared: 6x6, void corners, the player on (1,1), 20 moves.
    static void Sandbox(Play play)
    {
        Play(play, 9);
        // Void tiles are skipped, so they keep their VOID state and the 6x6 outline of level 9
        // stays as it is.
        foreach (Tile tile in Board.Instance.FindAllTile().Where(t => !t.IsVoid))
        {
            // Removes objects using Player.OppositeFilter. The player itself stays on (1,1), which
            // later tests depend on when they jump from there or find a crystal left on it.
            tile.RemoveObjects(Player.OppositeFilter);
            // Tiles the level had occupied become free, so any jump allowed by the movement rules
            // can land on them.
            tile.State = TileState.FREE;
        }
        // Gives the board one second to settle before a test places objects or taps.
        play.Do("wait 1");
    }

    /// <summary>
    /// Creates the object by name and loads its name, direction and power into it before placing it
    /// on the tile. The final cast throws InvalidCastException if the named object is not a T.
    /// </summary>
    static T Put<T>(string name, int x, int y, Dir direction = Dir.NORTH, int power = 0) where T : BaseObject
    {
        BaseObject obj = ObjectManager.Instance.CreateBaseObject(name);
        obj.Load(new ObjectData { name = name, direction = direction, power = power });
        obj.SetTile(At(x, y));
        return (T)obj;
    }

    /// <summary>
    /// Takes a flat list of x, y pairs. Occupy(0, 2, 3, 2) marks (0,2) and (3,2). An odd count
    /// makes the last xy[i + 1] index past the end and throws.
    /// </summary>
    static void Occupy(params int[] xy)
    {
        for (int i = 0; i < xy.Length; i += 2)
        {
            At(xy[i], xy[i + 1]).State = TileState.OCCUPIED;
        }
    }

    /// <summary>
    /// Waits half a second before the tap and `wait` seconds after it, two by default. Tests pass
    /// longer waits where burns, bombs or creatures animate, and 0 where the tap is expected to
    /// leave the player in place.
    /// </summary>
    static void Jump(Play play, int x, int y, float wait = 2)
    {
        play.Do("wait 0.5");
        UICamera.Tap(At(x, y).gameObject);
        play.Do("wait " + wait);
    }

    /// <summary>
    /// Gives "-" for an object that is off the board, and otherwise "x,y", the same format the
    /// tests compare against.
    /// </summary>
    static string Where(BaseObject obj)
    {
        return obj.GetTile() == null ? "-" : obj.GetTile().X + "," + obj.GetTile().Y;
    }

    /// <summary>
    /// Counts occupied tiles over the whole board, void tiles included. Only occupied ones add to
    /// the count.
    /// </summary>
    static int Occupied
    {
        get { return Board.Instance.FindAllTile().Count(t => t.IsOccupied); }
    }

    /// <summary>
    /// In these tests, 1 marks a lit legal move, 0 a tile that is not lit, and 0.5 a move previewed
    /// during a drag.
    /// </summary>
    static float Alpha(Tile tile)
    {
        return tile.tileMove.alpha;
    }

    [Fact]
    public void LevelStartsWithItsBoardGoalsLandingAndEnergyCost()
    {
        using (Play play = new Play())
        {
            // Open does not wait, so the start-goals popup is still up and the level is still
            // loading when the checks below run.
            Open(play, 9);
            string shown = play.Do("show");
            Assert.Contains("popup: startGoalPopup", shown);
            Assert.Contains("goal: icon_Alien_2 1 lbl_action_creature", shown);
            Assert.Contains("goal: icon_Alien_4 1 lbl_action_creature", shown);
            Assert.NotNull(PlanetEnvironment.Instance);
            Assert.NotNull(ShipRoot.Instance.CurrentShip);
            Assert.True(Game.IsLoadingLevel);
            // All four corners of level 9 are void; Distinct collapses their states to a single
            // value.
            Assert.Equal(new[] { TileState.VOID }, new[] { At(0, 0), At(5, 0), At(0, 5), At(5, 5) }.Select(t => t.State).Distinct());
            Assert.Equal(TileState.OCCUPIED, At(2, 0).State);
            Assert.Equal(4, At(3, 1).GetObject<Alien>().alienNumber);
            Assert.Equal(2, At(2, 3).GetObject<Alien>().alienNumber);
            Assert.Equal(At(1, 1), Player.Instance.GetTile());
            play.Do("wait 9");
            Assert.Null(UnityEngine.Object.FindObjectOfType<StartGoalsPopup>());
            Assert.False(Game.IsLoadingLevel);
            // Energy after the first start of level 9. Later tests expect 4 after a second start
            // of the same level.
            Assert.Equal(7, EnergySystem.Instance.currentEnergy);
            Assert.Contains("time_movesResultLabel: 20", play.Do("show"));
            // Every tile is lit exactly when the player may move to it, and unlit otherwise.
            foreach (Tile tile in Board.Instance.FindAllTile())
            {
                Assert.Equal(Player.Instance.CanMoveTo(tile) ? 1f : 0f, Alpha(tile));
            }
            // From (1,1), these are the four (1,2) or (2,1) offsets that stay on the 6x6 board.
            // The others, such as (-1,0) or (2,-1), fall off the board.
            Assert.Equal(new[] { "0,3", "2,3", "3,0", "3,2" }, Board.Instance.GetMoveCanDo().Select(t => t.X + "," + t.Y).OrderBy(s => s));
        }
    }

    [Fact]
    public void RotatedLevelKeepsItsLayoutUpToASymmetry()
    {
        using (Play play = new Play())
        {
            Open(play, 3);
            // Bomb positions are sorted as "x,y" strings so the comparison below does not depend
            // on board order.
            string[] bombs = Board.Instance.GetObjects<Bomb>().Select(b => b.GetTile().X + "," + b.GetTile().Y).OrderBy(s => s).ToArray();
            // The eight maps are the rotations and reflections of a 6x6 square, with 5 as the
            // largest index. For example, (x, y) => (5 - y, x) sends (1,1) to (4,1) and (4,4) to
            // (1,4).
            Func<int, int, int[]>[] maps =
            {
                (x, y) => new[] { x, y }, (x, y) => new[] { 5 - y, x }, (x, y) => new[] { 5 - x, 5 - y }, (x, y) => new[] { y, 5 - x },
                (x, y) => new[] { 5 - x, y }, (x, y) => new[] { x, 5 - y }, (x, y) => new[] { y, x }, (x, y) => new[] { 5 - y, 5 - x },
            };
            int[][] data = { new[] { 1, 1 }, new[] { 4, 1 }, new[] { 3, 3 }, new[] { 1, 4 }, new[] { 4, 4 } };
            // Passes if the five listed points, under any one of the maps, give exactly the
            // board's bomb positions.
            Assert.Contains(maps, map => data.Select(p => map(p[0], p[1])).Select(p => p[0] + "," + p[1]).OrderBy(s => s).SequenceEqual(bombs));
        }
    }

    [Fact]
    public void TimedLevelCountsDownThenOffersTime()
    {
        using (Play play = new Play())
        {
            Play(play, 7);
            // Level 7 is timed; the count is read after the landing so the five seconds below are
            // measured from a running clock.
            int left = Game.GetTime();
            play.Do("wait 5");
            Assert.Equal(left - 5, Game.GetTime());
            Assert.Contains("time_movesResultLabel: " + (left - 5), play.Do("show"));
            // Together with the five seconds before, this waits left + 2 seconds, enough for the
            // clock to run out with two seconds to spare.
            play.Do("wait " + (left - 3));
            string shown = play.Do("show");
            Assert.Contains("messageLabel: lbl_outoftime_message", shown);
            Assert.Contains("priceLabel: lbl_price_free", shown);
            play.Do("call SaveMePopup.OnBuyEvent");
            // The bought seconds are checked with one second of slack either way, for frame
            // timing.
            Assert.InRange(Game.GetTime(), GameSettings.purchaseSecondsQuantity - 1, GameSettings.purchaseSecondsQuantity + 1);
            play.Do("wait 3");
            // Three seconds on, the clock has kept counting down from the bought amount.
            Assert.InRange(Game.GetTime(), GameSettings.purchaseSecondsQuantity - 4, GameSettings.purchaseSecondsQuantity - 2);
        }
    }

    [Fact]
    public void LegalJumpMovesLeavesACrystalAndScores()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            Jump(play, 3, 2);
            Assert.Equal(At(3, 2), Player.Instance.GetTile());
            // The tile the player leaves keeps a crystal and becomes occupied. That is why (1,1)
            // is no longer a legal target afterwards.
            Assert.NotNull(At(1, 1).GetObject<Crystal>());
            Assert.Equal(TileState.OCCUPIED, At(1, 1).State);
            Assert.Equal(1, Game.currentLevelAchievments.makeNSteps);
            // One step earns exactly the step score, and the HUD tick label shows the same number.
            Assert.Equal(GameSettings.scoreData.step, Game.currentLevelAchievments.earnNPoints);
            string shown = play.Do("show");
            Assert.Contains("time_movesResultLabel: 19", shown);
            Assert.Contains("tickObject: " + GameSettings.scoreData.step, shown);
            Assert.False(Player.Instance.CanMoveTo(At(1, 1)));
        }
    }

    [Theory]
    [InlineData(7, true)]
    [InlineData(9, false)]
    public void IllegalTapSoundsWrongAndHintsOnEarlyLevels(int level, bool hint)
    {
        using (Play play = new Play())
        {
            Play(play, level);
            // Picks the first tile that is neither a legal move nor the player's own tile, so the
            // tap must be refused.
            Tile tile = Board.Instance.FindAllTile().First(t => !Player.Instance.CanMoveTo(t) && t != Player.Instance.GetTile());
            Tile from = Player.Instance.GetTile();
            UICamera.Tap(tile.gameObject);
            Assert.True(Game.wrongTile.isPlaying);
            // Level 7 shows the wrong-tile hint message; level 9 does not.
            Assert.Equal(hint, play.Do("show").Contains("messageLabel: const_wrong_tile_message"));
            Assert.Equal(from, Player.Instance.GetTile());
            // A refused tap neither moves the player nor counts a step.
            Assert.Equal(0, Game.currentLevelAchievments.makeNSteps);
        }
    }

    [Fact]
    public void PressAndHoldAndDragShowTheNextMovesAndReleaseJumps()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            // The board as held: 14 characters a tile, "*" where a next move is lit.
            string[] held = play.Do("hold Tile_(3,2) 1").Split('\n');
            // Read as row y and column x, these cells are (4,4) and (5,1), both legal from (3,2),
            // and (0,3), which is not.
            Assert.Equal("F*", held[4].Substring(4 * 14, 14).Trim());
            Assert.Equal("F*", held[1].Substring(5 * 14, 14).Trim());
            Assert.Equal("F", held[3].Substring(0, 14).Trim());
            // Releasing the hold jumps the player to the held tile.
            play.Do("wait 1");
            Assert.Equal(At(3, 2), Player.Instance.GetTile());

            // Dragging from (4,4) previews the moves on from it at half alpha. (5,2) and (2,3) are
            // such moves; (5,1) is not, so it stays at 0.
            UICamera.Drag(At(4, 4).gameObject, new Vector2(100, 200));
            play.Do("wait 0.5");
            Assert.Equal(0.5f, Alpha(At(5, 2)), 2);
            Assert.Equal(0.5f, Alpha(At(2, 3)), 2);
            Assert.Equal(0f, Alpha(At(5, 1)), 2);
            // Letting go of the dragged tile jumps the player onto it.
            UICamera.Press(At(4, 4).gameObject, false);
            play.Do("wait 2");
            Assert.Equal(At(4, 4), Player.Instance.GetTile());

            // A press on the player released over a legal tile jumps there.
            play.Do("drag Tile_(4,4) Tile_(2,3)");
            play.Do("wait 1");
            Assert.Equal(At(2, 3), Player.Instance.GetTile());
        }
    }

    // Fills the destination's row but for it (and for the tile the player leaves), then jumps there.
    static void BurnRowAt(Play play, Tile dest)
    {
        // Only tiles without objects are filled, so the player's tile and tiles already holding
        // crystals stay as they are. Once the jump lands on dest, the row is full and burns.
        foreach (Tile tile in Board.Instance.GetRowTiles(dest).Where(t => t != dest && t.ObjectsCount() == 0))
        {
            tile.State = TileState.OCCUPIED;
        }
        // Four seconds gives the burn and the collapse time to finish before the test goes on.
        Jump(play, dest.X, dest.Y, 4);
    }

    static int Prefs(AchievementParameters parameter)
    {
        // The key is "achievement_" followed by the enum member's name, for example
        // "achievement_BurnNumber".
        return PlayerPrefs.GetInt("achievement_" + parameter);
    }

    [Fact]
    public void FullRowBurnsCollapsesTowardItAndRefillsTheEdgeFromTheLevel()
    {
        using (Play play = new Play())
        {
            Play(play, 8);
            int points = Game.currentLevelAchievments.earnNPoints;
            // Fills row 2 apart from (1,2) and (2,2); the jump onto (1,2) then completes the row.
            Occupy(0, 2, 3, 2, 4, 2, 5, 2);
            Jump(play, 1, 2, 5);
            Assert.Equal(1, Game.currentLevelAchievments.burnNLines);
            Assert.Equal(At(1, 2), Player.Instance.GetTile());
            // Lists the occupied tiles of rows 0 and 1, row by row, after the collapse and refill
            // that follow the burn on level 8.
            Assert.Equal(new[] { "1,0", "4,0", "0,1", "5,1" }, new[] { 0, 1 }.SelectMany(y => Enumerable.Range(0, 6).Where(x => At(x, y).IsOccupied).Select(x => x + "," + y)));
            Assert.NotNull(At(4, 2).GetObject<Joker>());
            // Uses >= because other bonuses may add to the score. The floor is one step plus five
            // burned tiles: the six tiles of the row less the one the player stands on.
            Assert.True(Game.currentLevelAchievments.earnNPoints >= points + GameSettings.scoreData.step + 5 * GameSettings.scoreData.burn);
            Assert.Contains("label: 1", play.Do("show"));
            // The burn is also stored in PlayerPrefs under the BurnNumber achievement.
            Assert.Equal(1, Prefs(AchievementParameters.BurnNumber));
        }
    }

    [Fact]
    public void CrossingLinesBurnTogetherAsACombo()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            LocalPlatform social = (LocalPlatform)Social.Active;
            // Reports are counted before the move so the check below proves exactly one new combo
            // report.
            int reports = social.requests.Count(r => r == "achievement combo 100");
            // Fills row 2 and column 3, leaving out only (3,2), where they cross. One jump there
            // completes both lines at once.
            Occupy(0, 2, 1, 2, 2, 2, 4, 2, 5, 2, 3, 0, 3, 1, 3, 3, 3, 4, 3, 5);
            Jump(play, 3, 2, 1);
            // The combo label is read before the four-second wait, while it is still showing.
            Assert.Contains("lblCombo1: lbl_combo_x", play.Do("show"));
            play.Do("wait 4");
            Assert.Equal(2, Game.currentLevelAchievments.burnNLines);
            Assert.Equal(1, Prefs(AchievementParameters.AP_MULTI_LINE_COMBO));
            Assert.Equal(2, Prefs(AchievementParameters.BurnNumber));
            Assert.Equal(reports + 1, social.requests.Count(r => r == "achievement combo 100"));
        }
    }

    [Fact]
    public void WinGivesStarsSavesTheBestScoreOpensTheNextLevelAndRewardsEnergy()
    {
        using (Play play = new Play())
        {
            Play(play, 7);
            int before = GameAnaliticsParametrProcessor.LevelsComplete;
            // Each call jumps to the first legal move that holds no object and burns its row. Two
            // such burns finish level 7.
            BurnRowAt(play, Board.Instance.GetMoveCanDo().First(t => t.ObjectsCount() == 0));
            BurnRowAt(play, Board.Instance.GetMoveCanDo().First(t => t.ObjectsCount() == 0));
            Assert.Contains("lblCombo1: lbl_well_done", play.Do("show"));
            int energy = EnergySystem.Instance.currentEnergy;
            play.Do("wait 12");
            LevelCompletedView view = MainViewManager.Instance.levelCompleteView.GetComponent<LevelCompletedView>();
            Assert.Equal(view.gameObject, MainViewManager.Instance.currentView);
            // After the win, the planet environment is gone and the board holds nothing but the
            // player.
            Assert.True(PlanetEnvironment.Instance == null);
            Assert.Empty(Board.Instance.FindAllTile().SelectMany(t => t.GetObjects()).Where(o => !(o is Player)));
            int points = Game.currentLevelAchievments.earnNPoints;
            // The winning score is above score3, so all three stars show. newRecord stays off
            // because this is the first recorded score.
            Assert.True(points > Game.levelData.score3);
            Assert.True(view.star1.activeSelf && view.star2.activeSelf && view.star3.activeSelf);
            Assert.False(view.newRecord.activeSelf);
            Assert.Contains("tickObject: " + points, play.Do("show"));
            Assert.Equal(points, LevelStateManager.Instance.GetLevelPoints(7));
            Assert.Equal(NodeState.PASSED, LevelStateManager.Instance.GetLevelState(7));
            Assert.Equal(NodeState.OPEN, LevelStateManager.Instance.GetLevelState(8));
            // A win gives two energy, but never more than the maximum.
            Assert.Equal(Math.Min(energy + 2, EnergySystem.GetMaxEnergy()), EnergySystem.Instance.currentEnergy);
            Assert.Equal(before + 1, GameAnaliticsParametrProcessor.LevelsComplete);
            Assert.Equal(7, GameAnaliticsParametrProcessor.HighestLevelComplete);
            play.Do("call LevelCompletedView.OnMenuLoadEvent");
            Assert.StartsWith("view: levelsView", play.Do("show"));
            // Level 8, opened by the win, now leads to its start popup.
            play.Do("tap Node 8");
            Assert.Contains("popup: levelStartPopup", play.Do("show"));
        }
    }

    [Theory]
    [InlineData(299, false, false)]
    [InlineData(300, true, false)]
    [InlineData(450, true, true)]
    public void StarsFollowTheLevelsScores(int points, bool second, bool third)
    {
        using (Play play = new Play())
        {
            // A previous best of 400 is stored first so the record and best-score checks have
            // something to compare against.
            LevelStateManager.Instance.SetPoints(7, 400);
            LevelData achieved = new LevelData { earnNPoints = points };
            // Opens the completed view directly with a made-up result, without playing.
            MainViewManager.Instance.OnLevelCompletedViewEvent(LevelManager.Instance.GetLevel(7), achieved);
            play.Do("wait 6");
            LevelCompletedView view = MainViewManager.Instance.levelCompleteView.GetComponent<LevelCompletedView>();
            Assert.True(view.star1.activeSelf);
            // Level 7 gives the second star at 300 points but not at 299. The third star comes
            // somewhere above 300 and by 450.
            Assert.Equal(second, view.star2.activeSelf);
            Assert.Equal(third, view.star3.activeSelf);
            // Only the 450 case beats the stored 400, so the record badge follows the third star
            // here.
            Assert.Equal(third, view.newRecord.activeSelf);
            // The stored score is the larger of the old best and the new one.
            Assert.Equal(Math.Max(points, 400), LevelStateManager.Instance.GetLevelPoints(7));
        }
    }

    // Level 9 (20 moves) won by taking its two aliens: a quick win leaves moves for 3 stars, a win
    // after most of its moves gets one star and the watch-ad offer.
    [Theory]
    [InlineData(0, true)]
    [InlineData(16, false)]
    public void AWinsStarsFollowTheMovesItLeaves(int spent, bool quick)
    {
        using (Play play = new Play())
        {
            Play(play, 9);
            // Presets the count of moves already spent. The two jumps below then end the level
            // having used 2 or 18 of its 20 moves.
            Game.currentLevelAchievments.finishLevelUnderNSteps = spent;
            // (2,3) and (3,1) hold level 9's two aliens, and each of these jumps is legal from the
            // tile before it.
            Jump(play, 2, 3);
            Jump(play, 3, 1);
            play.Do("wait 14");
            string shown = play.Do("show");
            Assert.StartsWith("view: levelCompleteView", shown);
            Assert.Contains("stars: " + (quick ? 3 : 1), shown);
            Assert.Equal(!quick, shown.Contains("WatchAd: btn_watch_ad"));
        }
    }

    [Fact]
    public void PassingTheLastLevelShowsAllLevelsCompletedOnce()
    {
        using (Play play = new Play())
        {
            Play(play, 12);
            // Preset counts, so that one more jump on level 12, the last level, completes it.
            Game.currentLevelAchievments.makeNSteps = 19;
            Game.currentLevelAchievments.burnNLines = 3;
            Jump(play, Board.Instance.GetMoveCanDo()[0].X, Board.Instance.GetMoveCanDo()[0].Y, 14);
            play.Do("call LevelCompletedView.OnMenuLoadEvent");
            Assert.StartsWith("view: allLevelsCompletedView", play.Do("show"));
            play.Do("call AllLevelsCompletedView.OnGreatButton");
            Assert.StartsWith("view: levelsView", play.Do("show"));
            // Shows the completed view a second time; this time the menu leads straight to the
            // map, with no all-levels view.
            MainViewManager.Instance.OnLevelCompletedViewEvent(Game.levelData, Game.currentLevelAchievments);
            play.Do("wait 2");
            play.Do("call LevelCompletedView.OnMenuLoadEvent");
            Assert.StartsWith("view: levelsView", play.Do("show"));
        }
    }

    [Fact]
    public void OutOfMovesOffersFreeMovesThenDecliningFailsWithRetryAndMenu()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            // Sets the level's move limit to 1, so the next jump uses up every move.
            Game.levelData.finishLevelUnderNSteps = 1;
            Jump(play, 3, 2);
            string shown = play.Do("show");
            Assert.Contains("messageLabel: lbl_outofmoves_message", shown);
            Assert.Contains("priceLabel: lbl_price_free", shown);
            play.Do("call SaveMePopup.OnBuyEvent");
            // The free offer replaces the move count with the purchased number of moves.
            Assert.Contains("time_movesResultLabel: " + GameSettings.purchaseMovesQuantiy, play.Do("show"));
            Assert.Equal(1, GameAnaliticsParametrProcessor.SaveMeUsed);
            Game.levelData.finishLevelUnderNSteps = 2;
            Jump(play, 4, 4);
            // Declining the second offer fails the level. Analytics then records level 9 and two
            // moves.
            play.Do("call SaveMePopup.OnEndLevelEvent");
            shown = play.Do("show");
            Assert.StartsWith("view: levelFailedView", shown);
            Assert.Contains("levelLabel: lbl_failed_level", shown);
            Assert.Equal(new[] { 9, 2 }, new[] { GameAnaliticsParametrProcessor.LevelNumber, GameAnaliticsParametrProcessor.MovesMade });
            // Reload goes back through the start popup; the level then starts with its step count
            // reset to zero.
            play.Do("call LevelFailedView.OnReloadEvent");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<LevelStartPopup>());
            play.Do("call LevelStartPopup.OnClickButton");
            play.Do("wait 9");
            Assert.Equal(0, Game.currentLevelAchievments.makeNSteps);
            // 4, three below the 7 left after the first start of level 9.
            Assert.Equal(4, EnergySystem.Instance.currentEnergy);
            Game.levelData.finishLevelUnderNSteps = 1;
            Jump(play, Board.Instance.GetMoveCanDo()[0].X, Board.Instance.GetMoveCanDo()[0].Y);
            play.Do("call SaveMePopup.OnEndLevelEvent");
            play.Do("call LevelFailedView.OnMenuLoadEvent");
            Assert.StartsWith("view: levelsView", play.Do("show"));
        }
    }

    [Fact]
    public void BlockedPlayerGetsAMegajumpForEnergyOrEnds()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            // From (3,2) the eight jumps lead to (1,1), which holds the crystal left by the first
            // jump, and to (1,3), (2,0), (2,4), (4,0), (4,4), (5,1) and (5,3), all filled here.
            // The player is therefore blocked after landing.
            Occupy(1, 3, 2, 0, 2, 4, 4, 0, 4, 4, 5, 1, 5, 3);
            Jump(play, 3, 2);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<BlockedPopup>());
            int energy = EnergySystem.Instance.currentEnergy, points = Game.currentLevelAchievments.earnNPoints;
            play.Do("call BlockedPopup.OnActivateEvent");
            // The megajump costs megaJumpEnergyPrice energy and 50 points.
            Assert.Equal(energy - GameSettings.megaJumpEnergyPrice, EnergySystem.Instance.currentEnergy);
            Assert.Equal(points - 50, Game.currentLevelAchievments.earnNPoints);
            Assert.True(Player.Instance.AvatarMode);
            // In avatar mode the player may land on the occupied (4,4). The landing removes its
            // crystal and ends avatar mode.
            Jump(play, 4, 4, 3);
            Assert.Equal(At(4, 4), Player.Instance.GetTile());
            Assert.Null(At(4, 4).GetObject<Crystal>());
            Assert.False(Player.Instance.AvatarMode);
            // Fills (2,3), (2,5), (3,2) and (5,2), every jump on the board from (4,4), so the tap
            // on (3,2) must leave the player where it is.
            Occupy(2, 3, 2, 5, 3, 2, 5, 2);
            Jump(play, 3, 2, 0);
            Assert.Equal(At(4, 4), Player.Instance.GetTile());
        }
    }

    [Fact]
    public void PauseContinuesRestartsTogglesSoundShowsInfoAndEnds()
    {
        using (Play play = new Play())
        {
            Play(play, 9);
            play.Do("call HUD.OnQuitLevelEvent");
            Assert.Contains("energyLabel: 3", play.Do("show"));
            // The level timer is read while paused; three seconds later it has not moved.
            int seconds = Game.currentLevelAchievments.finishLevelUnderNSeconds;
            play.Do("wait 3");
            Assert.Equal(seconds, Game.currentLevelAchievments.finishLevelUnderNSeconds);
            bool music = SoundExtensions.IsMusicOn, effects = SoundExtensions.IsEffectsOn;
            play.Do("call PauseLevelPopup.OnMusicEvent");
            play.Do("call PauseLevelPopup.OnEffectEvent");
            PauseLevelPopup pause = UnityEngine.Object.FindObjectOfType<PauseLevelPopup>();
            // After one toggle each, the settings are flipped, while the check marks hold the
            // values they had before the toggle.
            Assert.Equal(new[] { !music, !effects, music, effects }, new[] { SoundExtensions.IsMusicOn, SoundExtensions.IsEffectsOn, pause.checkMusic.activeSelf, pause.checkEffects.activeSelf });
            // Toggles both back, so the sound settings end as they began.
            play.Do("call PauseLevelPopup.OnMusicEvent");
            play.Do("call PauseLevelPopup.OnEffectEvent");
            play.Do("call PauseLevelPopup.OnContinueEvent");
            play.Do("wait 2");
            Assert.Null(UnityEngine.Object.FindObjectOfType<PauseLevelPopup>());
            Assert.True(Game.currentLevelAchievments.finishLevelUnderNSeconds > seconds);

            // One jump before the restart, so the step count and the player's tile can be seen to
            // reset.
            Jump(play, Board.Instance.GetMoveCanDo()[0].X, Board.Instance.GetMoveCanDo()[0].Y);
            play.Do("call HUD.OnQuitLevelEvent");
            play.Do("call PauseLevelPopup.OnRestartEvent");
            play.Do("wait 9");
            Assert.Equal(0, Game.currentLevelAchievments.makeNSteps);
            Assert.Equal(At(1, 1), Player.Instance.GetTile());
            // The restart leaves the same 4 energy as a reload after a failure.
            Assert.Equal(4, EnergySystem.Instance.currentEnergy);

            play.Do("call HUD.OnQuitLevelEvent");
            play.Do("call PauseLevelPopup.OnEndLevelEvent");
            // Continuing from the quit confirmation goes back to the pause popup rather than to
            // the level.
            play.Do("call QuitLevelPopup.OnContinueEvent");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<PauseLevelPopup>());
            play.Do("call PauseLevelPopup.OnEndLevelEvent");
            play.Do("call QuitLevelPopup.OnEndLevelEvent");
            Assert.StartsWith("view: levelFailedView", play.Do("show"));
            // Ending the level from the pause menu leaves no popup open behind the failed view.
            Assert.Equal(0, PopupStack.PopupsOpenCount());

            Play(play, 9);
            play.Do("call HUD.OnQuitLevelEvent");
            play.Do("call PauseLevelPopup.OnInfoClick");
            Assert.StartsWith("view: infoView", play.Do("show"));
        }
    }

    // Probe crystals around a bomb on (2,3): in its column, its row, next to it diagonally, further
    // on its diagonal, and on none of these.
    [Theory]
    [InlineData("BombVertical", "2,5")]
    [InlineData("BombHorizontal", "5,3")]
    [InlineData("BombCross", "2,5 5,3")]
    [InlineData("BombRadial", "3,2")]
    [InlineData("BombDiagonal", "3,2 4,1")]
    public void BombBurnsItsPattern(string bomb, string burned)
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            // The player jumps from (1,1) onto the bomb on (2,3), which sets it off.
            Put<Bomb>(bomb, 2, 3);
            string[] probes = { "2,5", "5,3", "3,2", "4,1", "4,4" };
            Occupy(2, 5, 5, 3, 3, 2, 4, 1, 4, 4);
            Jump(play, 2, 3, 3);
            // Each probe string holds single-digit coordinates at positions 0 and 2, so "4,1"
            // reads as (4,1). The expected list keeps the probes' order.
            Assert.Equal(burned.Split(' '), probes.Where(p => !At(p[0] - '0', p[2] - '0').IsOccupied));
            Assert.Empty(Board.Instance.GetObjects<Bomb>());
        }
    }

    [Theory]
    [InlineData("FillerVertical")]
    [InlineData("FillerHorizontal")]
    public void FillerFillsItsLineWhichBurns(string filler)
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            // Landing on the filler fills its row or column, and that full line burns as one line.
            Put<Filler>(filler, 2, 3);
            Jump(play, 2, 3, 5);
            Assert.Equal(1, Game.currentLevelAchievments.burnNLines);
            Assert.Empty(Board.Instance.GetObjects<Filler>());
        }
    }

    [Theory]
    [InlineData(1, 10, 0, 0)]
    [InlineData(2, 0, -3, 0)]
    [InlineData(3, 0, 0, -10)]
    [InlineData(4, 20, 0, 0)]
    [InlineData(5, 0, 0, 0)]
    public void AlienGivesItsBonus(int number, int points, int moves, int seconds)
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            Put<Alien>("Alien_" + number, 2, 3);
            LevelData got = Game.currentLevelAchievments;
            // The expected score is computed before the jump. It is the step score, plus the
            // step's counted score when the alien gives points.
            int score = GameSettings.scoreData.step + (points > 0 ? ScoreCounter.Instance.CountStep(At(2, 3)) : 0);
            int time = got.finishLevelUnderNSeconds;
            Jump(play, 2, 3, 0.8f);
            Assert.Equal(score + points, got.earnNPoints);
            // Moves spent: one for the jump plus the alien's change. Alien_2 takes back three,
            // giving -2.
            Assert.Equal(1 + moves, got.finishLevelUnderNSteps);
            // Two seconds of slack cover the time that passes during the jump. For Alien_3 the
            // accepted change is -10 to -8.
            Assert.InRange(got.finishLevelUnderNSeconds - time, seconds, seconds + 2);
            play.Do("wait 1");
            // The alien has left its tile by the time the extra second is over.
            Assert.Null(At(2, 3).GetObject<Alien>());
        }
    }

    [Fact]
    public void PortalsLetThePlayerJumpBetweenThem()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            Put<Portal>("Portal", 2, 3);
            Put<Portal>("Portal", 5, 1);
            Jump(play, 2, 3);
            // Standing on one portal makes the other portal a legal target, although (5,1) is not
            // a jump from (2,3).
            Assert.True(Player.Instance.CanMoveTo(At(5, 1)));
            Jump(play, 5, 1, 3);
            Assert.Equal(At(5, 1), Player.Instance.GetTile());
            Assert.Null(At(2, 3).GetObject<Portal>());
            // Leaving through a portal removes that portal and leaves its tile occupied.
            Assert.True(At(2, 3).IsOccupied);
        }
    }

    [Fact]
    public void TilerAndCleanerAddAndClearTheirPowerInCrystals()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            Put<Tiler>("Tiler", 2, 3, power: 3);
            Jump(play, 2, 3, 3);
            // One crystal left on (1,1) by the jump, plus the tiler's power of 3.
            Assert.Equal(1 + 3, Occupied);
            Assert.Empty(Board.Instance.GetObjects<Tiler>());
            Tile next = Board.Instance.GetMoveCanDo().First(t => t.ObjectsCount() == 0);
            Put<Cleaner>("Cleaner", next.X, next.Y, power: 2);
            Jump(play, next.X, next.Y, 3);
            // From 4, the jump leaves one more crystal and the cleaner removes two, giving 3.
            Assert.Equal(4 + 1 - 2, Occupied);
            Assert.Empty(Board.Instance.GetObjects<Cleaner>());
        }
    }

    [Fact]
    public void CreaturesMoveAfterThePlayer()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            Painter painter = Put<Painter>("Painter", 4, 2, Dir.EAST);
            Eater eater = Put<Eater>("Eater", 1, 4, Dir.EAST);
            Swaper swaper = Put<Swaper>("Swaper", 3, 5, Dir.EAST);
            Ball ball = Put<Ball>("Ball", 0, 3, Dir.SOUTH);
            Ghost ghost = Put<Ghost>("Ghost", 2, 1);
            // (2,4) gives the eater something to take, and (4,5) gives the swaper something to
            // swap with.
            Occupy(2, 4, 4, 5);
            Jump(play, 3, 0, 6);
            // Each creature goes one tile its way: painter and swaper east, eater east onto (2,4),
            // ball south from (0,3) to (0,2).
            Assert.Equal(new[] { "5,2", "2,4", "4,5", "0,2" }, new BaseObject[] { painter, eater, swaper, ball }.Select(Where));
            // The painter leaves its old tile occupied, the eater clears the tile it enters, and
            // the swaper's old tile takes the crystal from (4,5).
            Assert.True(At(4, 2).IsOccupied);
            Assert.False(At(2, 4).IsOccupied);
            Assert.True(At(3, 5).IsOccupied);
            // The ghost ends on one of the four tiles next to (2,1) in a straight line; which one
            // is not fixed.
            Assert.Contains(Where(ghost), new[] { "1,1", "3,1", "2,0", "2,2" });
            Assert.True(painter.HasMoved && eater.HasMoved && swaper.HasMoved && ball.HasMoved && ghost.HasMoved);
        }
    }

    [Fact]
    public void BallTurnsBackAtTheEdge()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            Ball ball = Put<Ball>("Ball", 4, 3, Dir.EAST);
            Jump(play, 3, 2, 3);
            Assert.Equal("5,3", Where(ball));
            Jump(play, 4, 4, 3);
            // At the east edge, the ball turns to face west on this move instead of going further.
            Assert.Equal(new object[] { "5,3", Dir.WEST }, new object[] { Where(ball), ball.Direction });
            Jump(play, 2, 3, 3);
            // On the next move the ball heads west, from (5,3) to (4,3).
            Assert.Equal("4,3", Where(ball));
        }
    }

    [Fact]
    public void ShifterShiftsItsRow()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            Put<Shifter>("Shifter", 2, 3, Dir.EAST, 1);
            Occupy(5, 3, 0, 3);
            // Landing on the shifter shifts row 3 one tile east and carries the player to (3,3).
            Jump(play, 2, 3, 4);
            Assert.Equal(At(3, 3), Player.Instance.GetTile());
            // The crystals end on (0,3) and (1,3), matching (0,3) moving to (1,3) and (5,3)
            // wrapping round to (0,3).
            Assert.Equal(new[] { "0,3", "1,3" }, Enumerable.Range(0, 6).Where(x => At(x, 3).IsOccupied).Select(x => x + ",3"));
            Assert.Empty(Board.Instance.GetObjects<Shifter>());
        }
    }

    [Fact]
    public void JokerMegajumpEnergeticAndForceFieldChangeTheJumps()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            Put<Joker>("Joker", 2, 3);
            Put<Megajump>("Megajump", 4, 4);
            Put<Energetic>("Energetic", 5, 3);
            Put<ForceField>("ForceField", 4, 1);
            Jump(play, 2, 3);
            Jump(play, 4, 4);
            // The joker leaves no crystal behind, and the megajump puts the player in avatar mode.
            Assert.False(At(2, 3).IsOccupied);
            Assert.True(Player.Instance.AvatarMode);
            Occupy(3, 2);
            // In avatar mode, the occupied (3,2) is still a legal target.
            Assert.True(Player.Instance.CanMoveTo(At(3, 2)));
            Jump(play, 3, 2, 3);
            Assert.False(Player.Instance.AvatarMode);
            Assert.Null(At(3, 2).GetObject<Crystal>());
            int energy = EnergySystem.Instance.currentEnergy;
            Jump(play, 5, 3, 3);
            // Landing on the energetic adds one energy.
            Assert.Equal(energy + 1, EnergySystem.Instance.currentEnergy);
            // (4,1) is a jump from (5,3), yet the force field makes it illegal, and the tap leaves
            // the player on (5,3).
            Assert.False(Player.Instance.CanMoveTo(At(4, 1)));
            Jump(play, 4, 1, 1);
            Assert.Equal(At(5, 3), Player.Instance.GetTile());
        }
    }

    // The tutorial's steps as a player takes them: next (the popup's button), close, target (a tap on
    // the tile it points at), hold (press and hold on it, then let go), jump (to the legal tile with
    // the most moves on from it).
    [Theory]
    [InlineData(1, "next next next target next target target next")]
    [InlineData(2, "next next jump jump jump target target target next")]
    [InlineData(4, "hold hold hold jump jump jump jump jump")]
    [InlineData(6, "close target target")]
    [InlineData(11, "next next close")]
    public void TutorialLeadsThroughItsStepsAndTheLevelEnds(int level, string steps)
    {
        using (Play play = new Play())
        {
            Open(play, level);
            play.Do("wait 9");
            Assert.True(TutorialController.Instance.IsTutorial);
            foreach (string step in steps.Split(' '))
            {
                // The target is read before each step, because the tutorial moves it on as steps
                // are taken.
                Tile target = TutorialController.Instance.TargetTile;
                if (step == "next" || step == "close")
                {
                    Assert.Contains("popup: tutorialPopupPrefab", play.Do("show"));
                    play.Do(step == "next" ? "call TutorialPopup.OnClickButtonNext" : "call TutorialPopup.SM_ClosePopup");
                }
                else if (step == "target")
                {
                    Jump(play, target.X, target.Y, 3);
                    Assert.Equal(target, Player.Instance.GetTile());
                }
                else if (step == "hold")
                {
                    // First a plain tap with no wait. The tap must not move the player onto the
                    // target, which the tutorial only accepts through a hold.
                    Jump(play, target.X, target.Y, 0);
                    Assert.NotEqual(target, Player.Instance.GetTile());
                    UICamera.Press(target.gameObject, true);
                    // The hold lasts half a second longer than pressTileHintTime, so the hint has
                    // fired by the time the press is released.
                    play.Do("wait " + (GameSettings.pressTileHintTime + 0.5f));
                    UICamera.Press(target.gameObject, false);
                    play.Do("wait 2");
                    Assert.Equal(target, Player.Instance.GetTile());
                }
                else
                {
                    // Chooses the legal move from which the most tiles can be reached next, which
                    // keeps the player from getting blocked during the tutorial.
                    Tile next = Board.Instance.GetMoveCanDo().OrderByDescending(t => Board.Instance.FindAllTile().Count(u => Player.Instance.CanMoveFromTo(t, u))).First();
                    Jump(play, next.X, next.Y);
                }
            }
            // Level 11's clock only counts down once the tutorial is done.
            if (level == 11)
            {
                int time = Game.GetTime();
                play.Do("wait 2");
                Assert.Equal(time - 2, Game.GetTime());
                // Sets the goal counts so that the next jump, onto (2,1), completes the level and
                // adds time to the clock.
                Game.currentLevelAchievments.burnNLines = 1;
                Game.currentLevelAchievments.objectsCondition[0].amount = 1;
                Jump(play, 2, 1);
                Assert.InRange(Game.GetTime(), time + 7, time + 8);
            }
            // Fourteen seconds covers the end of the level and the opening of the completed view.
            play.Do("wait 14");
            Assert.StartsWith("view: levelCompleteView", play.Do("show"));
            Assert.Equal(NodeState.PASSED, LevelStateManager.Instance.GetLevelState(level));
        }
    }

    // A tutorial seen to its end is not shown again when its level is replayed after a restart;
    // the replay lights its moves as any level does.
    [Fact]
    public void FinishedTutorialIsNotShownAgain()
    {
        using (Play play = new Play())
        {
            // Plays level 6's tutorial to its end, then level 11's, so both are recorded as
            // finished.
            Open(play, 6);
            play.Do("wait 9");
            play.Do("call TutorialPopup.SM_ClosePopup");
            Jump(play, 3, 2, 3);
            Jump(play, 2, 0, 3);
            Open(play, 11);
            play.Do("wait 9");
            play.Do("call TutorialPopup.OnClickButtonNext");
            play.Do("call TutorialPopup.OnClickButtonNext");
            play.Do("call TutorialPopup.SM_ClosePopup");
            foreach (int level in new[] { 6, 11 })
            {
                // Open restarts the program for any level above 1, so the tutorial-finished state
                // has to come back from PlayerPrefs.
                Open(play, level);
                play.Do("wait 9");
                Assert.False(TutorialController.Instance.IsTutorial);
                Assert.DoesNotContain("popup:", play.Do("show"));
                // Without a tutorial, every legal move is lit at full alpha.
                Assert.All(Board.Instance.GetMoveCanDo(), tile => Assert.Equal(1f, Alpha(tile)));
            }
        }
    }

    // Reads BundleManager.Instance as it wakes, before the BundleManager next to it does.
    class BundleReader : MonoBehaviour
    {
        /// <summary>
        /// Added before BundleManager on the same prefab, so this Awake runs first and reads
        /// Instance before the manager has woken itself.
        /// </summary>
        void Awake()
        {
            BundleManager.Instance.GetBundleData(0);
        }
    }

    [Fact]
    public void ASecondPlayerOrAnEarlyReadBundleManagerKeepsTheLiveInstance()
    {
        using (Play play = new Play())
        {
            // Destroys the live manager first, so the copy made below is the only BundleManager
            // alive.
            UnityEngine.Object.Destroy(BundleManager.Instance.gameObject);
            play.Do("wait 0.1");
            GameObject bundles = EngineHost.CreatePrefab("bundles");
            bundles.AddComponent<BundleReader>();
            bundles.AddComponent<BundleManager>();
            UnityEngine.Object.Instantiate(bundles);
            play.Do("wait 0.1");
            // The early read did not leave the manager inactive.
            Assert.True(BundleManager.isActive);

            Play(play, 9);
            Player player = Player.Instance;
            // A copy of the player object does not replace the live Player.Instance.
            UnityEngine.Object.Instantiate(player.gameObject);
            play.Do("wait 0.1");
            Assert.Same(player, Player.Instance);
        }
    }

    // A score added while the score ticks up follows it; a level load sets it to zero at once.
    [Fact]
    public void TheScoreTicksUpToEachScoreAddedAndALevelLoadSetsItToZero()
    {
        using (Play play = new Play())
        {
            Play(play, 9);
            // A second animation is started while the first one is still running.
            Game.scoreLabel.GoContinueAnimation(0, 10, 0.2f);
            play.Do("wait 0.05");
            Game.scoreLabel.GoContinueAnimation(10, 300, 0.2f);
            play.Do("wait 1");
            // 310 is the first animation's 10 plus the second's 300. The label follows the added
            // score rather than jumping to 300.
            Assert.Equal("310", Game.scoreLabel.tickObject.text);
            // A jump starts a new score tick just before the reload.
            UICamera.Tap(Board.Instance.GetMoveCanDo().First().gameObject);
            play.Do("wait 0.1");
            Game.LoadLevel(9);
            play.Do("wait 1");
            // The level load sets the label to 0 even though a tick was running.
            Assert.Equal("0", Game.scoreLabel.tickObject.text);
        }
    }

    [Fact]
    public void ASmallScoreTicksUpToTheStars()
    {
        using (Play play = new Play())
        {
            // Shows level 6's completed view with only 20 points, without playing the level.
            MainViewManager.Instance.OnLevelCompletedViewEvent(LevelManager.Instance.GetLevel(6), new LevelData { earnNPoints = 20 });
            play.Do("wait 6");
            Assert.True(MainViewManager.Instance.levelCompleteView.GetComponent<LevelCompletedView>().star1.activeSelf);
        }
    }

    [Fact]
    public void ATilerWithMorePowerThanGlowsEnds()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            Put<Tiler>("Tiler", 2, 3, power: 6);
            Jump(play, 2, 3, 3);
            Assert.Empty(Board.Instance.GetObjects<Tiler>());
            // With power 6 only four crystals appear, for 1 + 4 occupied tiles including the one
            // left on (1,1).
            Assert.Equal(1 + 4, Occupied);
        }
    }

    // A portal that appears on the board follows the others as the player moves on.
    [Fact]
    public void ANewPortalClosesWithTheOthers()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            Put<Portal>("Portal", 2, 3);
            Put<Portal>("Portal", 5, 1);
            Jump(play, 3, 2);
            // Added while the first two portals are already on the board, after one jump has been
            // made.
            Put<Portal>("Portal", 4, 4);
            Jump(play, 5, 3);
            // After the next jump every portal, the new one included, has its open animation off.
            Assert.Equal(new[] { false }, Portal.portals.Select(p => p.openAnim.activeSelf).Distinct());
        }
    }

    // Level 9 restarted on a board one row shorter than it is wide: a swaper wrapping down from
    // the bottom row comes in from one tile over the top row.
    [Fact]
    public void ASwaperWrapsInFromOneTileOverTheTopOfANarrowBoard()
    {
        using (Play play = new Play())
        {
            Play(play, 9);
            // Level 9's data is changed to 5 rows before the restart, so rows run from 0 to 4.
            LevelManager.Instance.GetLevel(9).board.height = 5;
            play.Do("call HUD.OnQuitLevelEvent");
            play.Do("call PauseLevelPopup.OnRestartEvent");
            play.Do("wait 9");
            // The swaper faces south, which lowers y, so from row 0 it wraps to row 4.
            Swaper swaper = Put<Swaper>("Swaper", 3, 0, Dir.SOUTH);
            Jump(play, 3, 2, 1);
            // Checked mid-move, one second after the tap. The swaper stands one tile-spacing
            // beyond (3,4), at 2·y(3,4) − y(3,3), to three decimal places.
            Assert.Equal(2 * At(3, 4).transform.position.y - At(3, 3).transform.position.y, swaper.transform.position.y, 3);
            play.Do("wait 2");
            // Once the move has finished, the swaper sits on (3,4), the top row of the shorter
            // board.
            Assert.Equal("3,4", Where(swaper));
        }
    }
}
