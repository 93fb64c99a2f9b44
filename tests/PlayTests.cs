using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Dir = BaseObject.ObjectDirection;

// Playing a level: opened from the map and its level start popup as a player does, then played by
// touching tiles and the buttons of the HUD, popups and views.
public class PlayTests
{
    static GameController Game
    {
        get { return GameController.Instance; }
    }

    static Tile At(int x, int y)
    {
        return Board.Instance.GetTile(x, y);
    }

    // Opens the level from the map (on a restart after the levels before it were passed) and
    // presses play.
    static void Open(Play play, int level)
    {
        if (level > 1)
        {
            for (int i = 1; i < level; i++)
            {
                LevelStateManager.Instance.SetState(i, NodeState.PASSED);
            }
            LevelStateManager.Instance.SetUnlocked(level);
            play.Start();
        }
        play.Do("call MainScreenView.OnPlayEvent");
        play.Do("tap Node " + level);
        play.Do("call LevelStartPopup.OnClickButton");
    }

    // Opens the level and waits for the landing, closing the first-sight popups of its objects.
    static void Play(Play play, int level)
    {
        Open(play, level);
        play.Do("wait 9");
        while (UnityEngine.Object.FindObjectOfType<TutorialPopup>() != null)
        {
            play.Do("call TutorialPopup.SM_ClosePopup");
        }
    }

    // Level 9 with its board cleared: 6x6, void corners, the player on (1,1), 20 moves.
    static void Sandbox(Play play)
    {
        Play(play, 9);
        foreach (Tile tile in Board.Instance.FindAllTile().Where(t => !t.IsVoid))
        {
            tile.RemoveObjects(Player.OppositeFilter);
            tile.State = TileState.FREE;
        }
        play.Do("wait 1");
    }

    static T Put<T>(string name, int x, int y, Dir direction = Dir.NORTH, int power = 0) where T : BaseObject
    {
        BaseObject obj = ObjectManager.Instance.CreateBaseObject(name);
        obj.Load(new ObjectData { name = name, direction = direction, power = power });
        obj.SetTile(At(x, y));
        return (T)obj;
    }

    static void Occupy(params int[] xy)
    {
        for (int i = 0; i < xy.Length; i += 2)
        {
            At(xy[i], xy[i + 1]).State = TileState.OCCUPIED;
        }
    }

    static void Jump(Play play, int x, int y, float wait = 2)
    {
        play.Do("wait 0.5");
        UICamera.Tap(At(x, y).gameObject);
        play.Do("wait " + wait);
    }

    static string Where(BaseObject obj)
    {
        return obj.GetTile() == null ? "-" : obj.GetTile().X + "," + obj.GetTile().Y;
    }

    static int Occupied
    {
        get { return Board.Instance.FindAllTile().Count(t => t.IsOccupied); }
    }

    static float Alpha(Tile tile)
    {
        return tile.tileMove.alpha;
    }

    [Fact]
    public void LevelStartsWithItsBoardGoalsLandingAndEnergyCost()
    {
        using (Play play = new Play())
        {
            Open(play, 9);
            StartGoalsPopup goals = UnityEngine.Object.FindObjectOfType<StartGoalsPopup>();
            Assert.Equal(new[] { "1", "1" }, goals.GetComponentsInChildren<StartGoal>().Select(g => g.label.text));
            Assert.NotNull(PlanetEnvironment.Instance);
            Assert.NotNull(ShipRoot.Instance.CurrentShip);
            Assert.True(Game.IsLoadingLevel);
            Assert.Equal(new[] { TileState.VOID }, new[] { At(0, 0), At(5, 0), At(0, 5), At(5, 5) }.Select(t => t.State).Distinct());
            Assert.Equal(TileState.OCCUPIED, At(2, 0).State);
            Assert.Equal(4, At(3, 1).GetObject<Alien>().alienNumber);
            Assert.Equal(2, At(2, 3).GetObject<Alien>().alienNumber);
            Assert.Equal(At(1, 1), Player.Instance.GetTile());
            play.Do("wait 9");
            Assert.Null(UnityEngine.Object.FindObjectOfType<StartGoalsPopup>());
            Assert.False(Game.IsLoadingLevel);
            Assert.Equal(7, EnergySystem.Instance.currentEnergy);
            Assert.Contains("time_movesResultLabel: 20", play.Do("show"));
            foreach (Tile tile in Board.Instance.FindAllTile())
            {
                Assert.Equal(Player.Instance.CanMoveTo(tile) ? 1f : 0f, Alpha(tile));
            }
            Assert.Equal(new[] { "0,3", "2,3", "3,0", "3,2" }, Board.Instance.GetMoveCanDo().Select(t => t.X + "," + t.Y).OrderBy(s => s));
        }
    }

    [Fact]
    public void RotatedLevelKeepsItsLayoutUpToASymmetry()
    {
        using (Play play = new Play())
        {
            Open(play, 3);
            string[] bombs = Board.Instance.GetObjects<Bomb>().Select(b => b.GetTile().X + "," + b.GetTile().Y).OrderBy(s => s).ToArray();
            Func<int, int, int[]>[] maps =
            {
                (x, y) => new[] { x, y }, (x, y) => new[] { 5 - y, x }, (x, y) => new[] { 5 - x, 5 - y }, (x, y) => new[] { y, 5 - x },
                (x, y) => new[] { 5 - x, y }, (x, y) => new[] { x, 5 - y }, (x, y) => new[] { y, x }, (x, y) => new[] { 5 - y, 5 - x },
            };
            int[][] data = { new[] { 1, 1 }, new[] { 4, 1 }, new[] { 3, 3 }, new[] { 1, 4 }, new[] { 4, 4 } };
            Assert.Contains(maps, map => data.Select(p => map(p[0], p[1])).Select(p => p[0] + "," + p[1]).OrderBy(s => s).SequenceEqual(bombs));
        }
    }

    [Fact]
    public void TimedLevelCountsDownThenOffersTime()
    {
        using (Play play = new Play())
        {
            Play(play, 7);
            int left = Game.GetTime();
            play.Do("wait 5");
            Assert.Equal(left - 5, Game.GetTime());
            Assert.Contains("time_movesResultLabel: " + (left - 5), play.Do("show"));
            play.Do("wait " + (left - 3));
            string shown = play.Do("show");
            Assert.Contains("messageLabel: lbl_outoftime_message", shown);
            Assert.Contains("priceLabel: lbl_price_free", shown);
            play.Do("call SaveMePopup.OnBuyEvent");
            Assert.InRange(Game.GetTime(), GameSettings.purchaseSecondsQuantity - 1, GameSettings.purchaseSecondsQuantity + 1);
            play.Do("wait 3");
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
            Assert.NotNull(At(1, 1).GetObject<Crystal>());
            Assert.Equal(TileState.OCCUPIED, At(1, 1).State);
            Assert.Equal(1, Game.currentLevelAchievments.makeNSteps);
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
            Tile tile = Board.Instance.FindAllTile().First(t => !Player.Instance.CanMoveTo(t) && t != Player.Instance.GetTile());
            Tile from = Player.Instance.GetTile();
            UICamera.Tap(tile.gameObject);
            Assert.True(Game.wrongTile.isPlaying);
            Assert.Equal(hint, play.Do("show").Contains("messageLabel: const_wrong_tile_message"));
            Assert.Equal(from, Player.Instance.GetTile());
            Assert.Equal(0, Game.currentLevelAchievments.makeNSteps);
        }
    }

    [Fact]
    public void PressAndHoldAndDragShowTheNextMovesAndReleaseJumps()
    {
        using (Play play = new Play())
        {
            Sandbox(play);
            UICamera.Press(At(3, 2).gameObject, true);
            play.Do("wait " + (GameSettings.pressTileHintTime + 0.5f));
            Assert.Equal(0.5f, Alpha(At(4, 4)), 2);
            Assert.Equal(0.5f, Alpha(At(5, 1)), 2);
            Assert.Equal(0f, Alpha(At(0, 3)), 2);
            UICamera.Press(At(3, 2).gameObject, false);
            play.Do("wait 2");
            Assert.Equal(At(3, 2), Player.Instance.GetTile());

            UICamera.Press(At(3, 2).gameObject, true);
            UICamera.Drag(At(4, 4).gameObject, new Vector2(100, 200));
            play.Do("wait 0.5");
            Assert.Equal(0.5f, Alpha(At(5, 2)), 2);
            Assert.Equal(0.5f, Alpha(At(2, 3)), 2);
            Assert.Equal(0f, Alpha(At(5, 1)), 2);
            UICamera.Press(At(4, 4).gameObject, false);
            play.Do("wait 2");
            Assert.Equal(At(4, 4), Player.Instance.GetTile());
        }
    }
}
