/*
 * Tests of the game's level data and saved level progress, each run inside a Play session that the
 * using block disposes. Level data is checked against the shipped DataKeeper text and through
 * MiniJSON encode and FromJson round trips. Progress is driven through LevelStateManager calls,
 * with play.Start between steps so that the checks after it see what the game reads back on a new
 * start. The helpers AllStates, RoundTrip, Holds and Inside feed those assertions. Some tests also
 * write PlayerPrefs or register resources through EngineHost before restarting or reloading.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
    static LevelStateManager States
    {
        get { return LevelStateManager.Instance; }
    }

    static NodeState[] AllStates()
    {
        // Gives the states of levels 1 to 12 in id order, so index i holds level i+1. The tests
        // compare the whole twelve-element array against an expected sequence.
        return Enumerable.Range(1, 12).Select(id => States.GetLevelState(id)).ToArray();
    }

    // The level as MiniJSON writes it, read back through the game's FromJson.
    static LevelData RoundTrip(LevelData level)
    {
        // The copy starts as a fresh LevelData, so any field FromJson leaves unset keeps its
        // default, and the equal-JSON check in the round-trip test would show it.
        LevelData copy = new LevelData();
        copy.FromJson(MiniJSON.jsonEncode(level).hashtableFromJson());
        return copy;
    }

    // Every key and item of part is in whole with the same value (written JSON leaves out zeros).
    static bool Holds(object whole, object part)
    {
        if (part is Hashtable table)
        {
            // Only the keys of part are checked, so whole may carry keys the source never wrote.
            return whole is Hashtable w && table.Keys.Cast<object>().All(k => Holds(w[k], table[k]));
        }
        if (part is ArrayList list)
        {
            // Lists must match in length as well as item by item, so an extra or missing item
            // fails.
            return whole is ArrayList l && l.Count == list.Count && Enumerable.Range(0, l.Count).All(i => Holds(l[i], list[i]));
        }
        // A missing key in a Hashtable reads as null. A source {"p":0} therefore holds against a
        // written {}, while {"p":1} against {} does not.
        return Equals(whole, part) || (whole == null && (Equals(part, 0) || Equals(part, false)));
    }

    [Fact]
    public void LevelRegistryLoadsAtStartAndLoadDataReloadsIt()
    {
        using (Play play = new Play())
        {
            // The manager holds ids 1 to 12 in order, and its list is the DataKeeper's own list
            // object (Assert.Same).
            LevelManager manager = LevelManager.Instance;
            Assert.Equal(Enumerable.Range(1, 12), manager.levels.Select(l => l.id));
            Assert.Same(DataKeeper.Instance.levels, manager.levels);
            Assert.Equal("Planet_2", manager.GetLevel(5).planet);
            Assert.Equal(4, manager.GetIdOfNextLevel(3));

            // Emptying the list first means the twelve levels asserted later must come from the
            // reload, not from start-up.
            manager.levels.Clear();
            play.Do("call MainScreenView.OnSettingsEvent");
            // The settings view is opened first so that its load handler can be called, and the
            // test expects an empty reply from the call.
            Assert.Equal("", play.Do("call SettingsView.OnLoadDataEvent"));
            Assert.Equal(Enumerable.Range(1, 12), manager.levels.Select(l => l.id));
            // The reload must not leave a second DataKeeper behind.
            Assert.Single(Object.FindObjectsOfType<DataKeeper>());
            Assert.Same(DataKeeper.Instance.levels, manager.levels);
        }
    }

    [Fact]
    public void LevelsSurviveJsonRoundTripIncludingRotatedBoards()
    {
        using (Play play = new Play())
        {
            // The shipped levels as parsed JSON. Level n sits at index n-1, which the lookup below
            // relies on.
            ArrayList source = MainScene.Text("DataKeeper").text.arrayListFromJson();
            foreach (LevelData read in LevelManager.Instance.levels)
            {
                string json = MiniJSON.jsonEncode(read);
                // The written JSON must hold every value in the source, zeros aside. A round trip
                // must then write exactly the same JSON.
                Assert.True(Holds(json.hashtableFromJson(), source[read.id - 1]), "level " + read.id);
                Assert.Equal(json, MiniJSON.jsonEncode(RoundTrip(read)));
            }

            LevelData level = LevelManager.Instance.GetLevel(3);
            int changed = 0;
            // Each seed fixes one random turn of level 3, which keeps the test repeatable. Every
            // turned board must still round-trip.
            for (int seed = 0; seed < 12; seed++)
            {
                Random.InitState(seed);
                LevelData turned = level.Clone();
                turned.RandomlyRotateAndFlip();
                string json = MiniJSON.jsonEncode(turned);
                changed += json == MiniJSON.jsonEncode(level) ? 0 : 1;
                Assert.Equal(json, MiniJSON.jsonEncode(RoundTrip(turned)));
                // A turned square board keeps its tiles inside and its refill tiles outside.
                Assert.Equal(level.board.tiles.Count(Inside), turned.board.tiles.Count(Inside));
            }
            // At least six of the twelve turns must change the written board. A seed that draws no
            // rotation and no flip leaves the JSON equal, so not all twelve need to change it.
            Assert.True(changed >= 6);
        }
    }

    // A direction written with a fraction, as a float is, reads as the power does.
    [Fact]
    public void ObjectDirectionWrittenAsAFloatLoads()
    {
        TileData tile = "{\"x\":4,\"y\":4,\"os\":[{\"n\":\"BombHorizontal\",\"d\":1.0000001,\"p\":2}]}".toObject<TileData>();
        Assert.Equal(BaseObject.ObjectDirection.EAST, tile.objects[0].direction);
    }

    static bool Inside(TileData tile)
    {
        // Covers the 6 by 6 board with x and y in 0..5. For example, (-1,2) and (6,0) are outside.
        return tile.x >= 0 && tile.y >= 0 && tile.x < 6 && tile.y < 6;
    }

    [Fact]
    public void LevelProgressSurvivesRestarts()
    {
        using (Play play = new Play())
        {
            // A fresh install has only level 1 OPEN and the other eleven LOCKED. An unplayed level
            // has -1 points, and three stars per level over twelve levels leave 36.
            Assert.Equal(new[] { NodeState.OPEN }.Concat(Enumerable.Repeat(NodeState.LOCKED, 11)), AllStates());
            Assert.Equal(-1, States.GetLevelPoints(4));
            Assert.Equal(1, States.GetLastOpened());
            Assert.Equal(36, States.StarsRemaining());
            Assert.True(States.CanUseStates());

            // What a completed level 1 does.
            States.SetPoints(1, 120);
            States.SetState(1, NodeState.PASSED);
            States.SetUnlocked(LevelManager.Instance.GetIdOfNextLevel(1));
            States.ChangeCanUseStates(false);
            // The restart makes the checks below read what was saved rather than what is in
            // memory.
            play.Start();
            Assert.True(States.IsLevelPassed(1));
            Assert.Equal(NodeState.OPEN, States.GetLevelState(2));
            Assert.Equal(NodeState.LOCKED, States.GetLevelState(3));
            Assert.Equal(120, States.GetLevelPoints(1));
            Assert.Equal(2, States.GetLastOpened());
            // 120 points earns two of level 1's three stars (compare the star theory, where 149
            // leaves 1), so 36 falls to 34.
            Assert.Equal(34, States.StarsRemaining());
            Assert.False(States.CanUseStates());

            // ClearHistory, then true for CanUseStates, then a restart must give back exactly the
            // fresh-install state.
            States.ClearHistory();
            States.ChangeCanUseStates(true);
            play.Start();
            Assert.Equal(new[] { NodeState.OPEN }.Concat(Enumerable.Repeat(NodeState.LOCKED, 11)), AllStates());
            Assert.Equal(-1, States.GetLevelPoints(1));
            Assert.True(States.CanUseStates());
        }
    }

    [Fact]
    public void LevelStateRulesHold()
    {
        using (Play play = new Play())
        {
            States.SetState(1, NodeState.LOCKED);
            // Level 1 can't be locked: setting LOCKED leaves it OPEN.
            Assert.Equal(NodeState.OPEN, States.GetLevelState(1));

            States.SetState(12, NodeState.PASSED);
            States.SetUnlocked(12);
            Assert.True(States.IsLevelPassed(12));
            NodeState[] before = AllStates();
            // Level 12 is the last, so its next id is int.MaxValue. Unlocking that id must change
            // no state and must not be written into levelStateInfo.
            States.SetUnlocked(LevelManager.Instance.GetIdOfNextLevel(12));
            Assert.Equal(before, AllStates());
            Assert.DoesNotContain(int.MaxValue.ToString(), PlayerPrefs.GetString("levelStateInfo"));
            // An unknown id reads as LOCKED instead of failing.
            Assert.Equal(NodeState.LOCKED, States.GetLevelState(99));
            Assert.False(States.IsLevelPassed(1));
        }
    }

    [Theory]
    [InlineData(-1, 3)]
    [InlineData(49, 3)]
    [InlineData(50, 2)]
    [InlineData(149, 1)]
    [InlineData(150, 0)]
    public void StarsRemainingCountsScoresBelowEachStar(int points, int onLevelOne)
    {
        using (Play play = new Play())
        {
            States.SetPoints(1, points);
            // The other eleven levels each keep 3 stars, which gives the 33. Level 1 keeps 3 below
            // 50 points, 2 at 50, 1 at 149 and 0 at 150; for example, 50 points gives 33 + 2 = 35.
            Assert.Equal(33 + onLevelOne, States.StarsRemaining());
        }
    }

    // Points saved before levels were added lack those levels: they count as not played.
    [Fact]
    public void StarsRemainingCountsLevelsMissingFromSavedPoints()
    {
        using (Play play = new Play())
        {
            // The saved points name only level 1, at 150, which is all three of its stars. The
            // eleven levels missing from the record count 3 each: 33.
            PlayerPrefs.SetString("levelPointInfo", "{\"1\":\"150\"}");
            PlayerPrefs.Save();
            // The start makes the game read the record that was just saved.
            play.Start();
            Assert.Equal(33, States.StarsRemaining());
        }
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(11, 12)]
    [InlineData(12, int.MaxValue)]
    public void NextLevelIsTheSmallestGreaterIdInAnyOrder(int id, int next)
    {
        using (Play play = new Play())
        {
            // Reversing the list checks that the next id is found by value, not by position. Id 12
            // has no greater id and gives int.MaxValue.
            LevelManager.Instance.levels.Reverse();
            Assert.Equal(next, LevelManager.Instance.GetIdOfNextLevel(id));
            // An id past the last level gives null rather than throwing.
            Assert.Null(LevelManager.Instance.GetLevel(13));
        }
    }

    [Fact]
    public void FailedBundleFallsBackToTheShippedLevels()
    {
        using (Play play = new Play())
        {
            // The bundle list names one bundle, uid 400, at a URL that can't be fetched, so its
            // download fails and no bundle is made.
            EngineHost.RegisterResource(BundleManager.bundleListName, () =>
                new TextAsset("[{\"uid\":400,\"url\":\"nohost://bundles/{PLATFORM}/levels\",\"version\":1}]"));
            play.Do("call MainScreenView.OnSettingsEvent");
            Assert.Equal("", play.Do("call SettingsView.OnLoadDataEvent"));
            // The failed bundle has no assetBundle, and the level list still holds the twelve
            // shipped levels.
            Assert.Null(BundleManager.Instance.GetBundleData(400).assetBundle);
            Assert.Equal(12, LevelManager.Instance.levels.Count);
        }
    }

    // A synced record arrives with numbers; LevelStateManager takes it when "PrefsUpdated" is
    // broadcast. Once it is disabled its listeners are gone: "SyncPrefs" reaches nobody and
    // does nothing, and "PrefsUpdated" no longer reaches it.
    [Fact]
    public void SyncedProgressReachesLevelStates()
    {
        using (Play play = new Play())
        {
            ProgressData remote = new ProgressData();
            // In the remote record, levels 1 and 2 have state 1 and level 3 has state 0; the
            // points are 150, 90 and -1.
            remote.FromJson("{\"levelStateInfo\":{\"1\":1,\"2\":1,\"3\":0},\"levelPointInfo\":{\"1\":150,\"2\":90,\"3\":-1}}".hashtableFromJson());
            int updates = 0;
            // The counter shows whether a later SetData still reaches the manager.
            States.onLevelStatesUpdated += () => updates++;
            remote.SetData();
            // One SetData must raise exactly one update.
            Assert.Equal(1, updates);
            Assert.True(States.IsLevelPassed(2));
            Assert.Equal(3, States.GetLastOpened());
            Assert.Equal(90, States.GetLevelPoints(2));

            States.gameObject.SetActive(false);
            new ProgressData().GetData();
            remote.SetData();
            Assert.Equal(1, updates);
        }
    }
}
