/*
 * Drives the whole game through the test harness, one command at a time ("call", "tap", "wait",
 * "show"), and checks the fakes that record outside requests: Facebook users, scores and stories,
 * the social platform's requests, ad and analytics call lists. Each test first builds a Game
 * inside a using block, which starts the program, and only then calls the helpers. The helpers
 * either write progress and restart (Passed) or drive a level's end (Won, Play with MeetGoals,
 * Lost). Several tests open a second or third Game with the same account to act as another device,
 * so the server carries progress between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChartboostSDK;
using GameAnalyticsSDK;
using MATSDK;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;
using Xunit;

// Facebook, progress sync with the server stand-in (Server), leaderboards, ads and analytics, each
// from the program's start. Level ends come through the paths the level's end takes: the
// completed view's hand-over, or a level played from the map whose goals are then met.
public class ServicesTests
{
    /// <summary>
    /// A game on a device of its own, signed in (when it signs in) to a Facebook account of its
    /// own, since the server keeps each account's progress for the whole test run. Settings given
    /// are what the server would send (also cached, so the values read at wake apply); the values
    /// before come back at the end, since settings are kept for the whole process.
    /// </summary>
    sealed class Game : IDisposable
    {
        /// <summary>
        /// The harness every command and restart goes through; Dispose releases it last, after
        /// settings and the Facebook fake are put back.
        /// </summary>
        public readonly Play play = new Play(false);
        /// <summary>
        /// Tests read this id and pass it to a later Game, so that Game signs in to the same stored
        /// progress as a second device.
        /// </summary>
        public readonly string account;
        /// <summary>
        /// Kept so that each Restart delivers the same settings again, not only the first start.
        /// </summary>
        readonly string settings;
        /// <summary>
        /// Holds only the earlier values of the keys this game overrides; it stays null without
        /// settings, so Dispose then sends nothing back.
        /// </summary>
        Hashtable restore;

        /// <summary>
        /// The Facebook fake is replaced and given the account id before Restart, so the program
        /// sees this account from its first frame.
        /// </summary>
        public Game(string settings = null, string account = null)
        {
            this.settings = settings;
            // A new account looks like "fb" followed by 32 hex digits, because the "N" format
            // drops the hyphens.
            this.account = account ?? "fb" + Guid.NewGuid().ToString("N");
            // A new fake, so friends, scores, stories and a refused-permission flag from an
            // earlier test don't carry over.
            Facebook.instance = new Facebook();
            Facebook.instance.user.id = this.account;
            if (settings != null)
            {
                // Reads the private static settingsData by reflection and turns it into a
                // Hashtable through a JSON round trip. This has to happen before any new settings
                // are applied, or the values saved would be this test's own.
                Hashtable before = MiniJSON.jsonEncode(typeof(GameSettings).GetField("settingsData", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).hashtableFromJson();
                restore = new Hashtable();
                // For settings {"showTapjoyAfterLevel":4}, restore ends up holding only
                // showTapjoyAfterLevel with its value from before. A key the old data lacks is
                // saved as null.
                foreach (object key in settings.hashtableFromJson().Keys)
                {
                    restore[key] = before[key];
                }
                // Written before Restart, so the program reads these values from the
                // "gameSettings" key as it starts.
                PlayerPrefs.SetString("gameSettings", settings);
            }
            Restart();
        }

        /// <summary>
        /// Returns the harness's text reply; for "show" the tests search it for lines such as
        /// "popup: loginCompletePopup".
        /// </summary>
        public string Do(string command)
        {
            return play.Do(command);
        }

        /// <summary>
        /// Starts the program again on this device, with these settings again once downloaded.
        /// </summary>
        public void Restart()
        {
            // Started first, because the settings reply is handed to the GameSettings object the
            // running scene holds.
            play.Start();
            if (settings != null)
            {
                // Without this, a restart would run on the cached values only and not through the
                // download reply.
                Settings(settings);
            }
        }

        /// <summary>
        /// The settings reply arriving through GameSettings' own download path.
        /// </summary>
        public static void Settings(string json)
        {
            // The reply body is wrapped in an envelope with status 200. For example,
            // Settings("{\"a\":1}") parses {"c":200,"d":{"a":1}}.
            SettingsResponse response = new SettingsResponse();
            response.FromJson(("{\"c\":200,\"d\":" + json + "}").hashtableFromJson());
            // Calls the private OnDownloadSuccess on the scene's GameSettings, so the values take
            // the same path as a real download.
            typeof(GameSettings).GetMethod("OnDownloadSuccess", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(UnityEngine.Object.FindObjectOfType<GameSettings>(), new object[] { response });
        }

        public void Dispose()
        {
            // Sends the saved values back while the program still runs, because Settings needs the
            // live GameSettings object.
            if (restore != null)
            {
                Settings(MiniJSON.jsonEncode(restore));
            }
            // Puts a new fake in place, which also clears user.id; any test that keeps using an
            // account afterwards must set the id again.
            Facebook.instance = new Facebook();
            play.Dispose();
        }
    }

    /// <summary>
    /// The main screen's login button is active while signed out and hidden once signed in.
    /// </summary>
    static bool MainLoginButton
    {
        get { return MainViewManager.Instance.mainScreenView.GetComponent<MainScreenView>().buttonLogin.activeSelf; }
    }

    /// <summary>
    /// The saved state in the level manager, as opposed to Node, which reads what the map node
    /// shows.
    /// </summary>
    static NodeState State(int level)
    {
        return LevelStateManager.Instance.GetLevelState(level);
    }

    /// <summary>
    /// What the map's node shows; tests compare it before and after a sign-in adopts the server's
    /// progress.
    /// </summary>
    static LevelMapNode Node(int level)
    {
        return LevelMapLevels.Instance.GetLevelMapNode(level).GetComponent<LevelMapNode>();
    }

    /// <summary>
    /// Progress of an earlier session: these levels passed with these points, the next one open.
    /// </summary>
    static void Passed(Game game, int points, params int[] levels)
    {
        // Passed(game, 100, 1, 2) marks levels 1 and 2 as passed with 100 points each and unlocks
        // levels 2 and 3. A later level's unlock is left as written.
        foreach (int level in levels)
        {
            LevelStateManager.Instance.SetState(level, NodeState.PASSED);
            LevelStateManager.Instance.SetPoints(level, points);
            LevelStateManager.Instance.SetUnlocked(level + 1);
        }
        // The restart makes the program read this progress as an earlier session's, not as changes
        // made while it runs.
        game.Restart();
    }

    /// <summary>
    /// A level's end as GameController hands it on: the count of games played, then the completed
    /// view with the points earned.
    /// </summary>
    static void Won(Game game, int level, int points)
    {
        // The broadcast comes before the view, in the order GameController uses, so the count of
        // games played is updated before the view's checks.
        Messenger.Broadcast("OnLevelCompleted");
        MainViewManager.Instance.OnLevelCompletedViewEvent(LevelManager.Instance.GetLevel(level), new LevelData { earnNPoints = points });
        // Lets the completed view's follow-up work run before the test inspects anything.
        game.Do("wait 1");
    }

    /// <summary>
    /// Plays the level from the map: its node, the start popup's play button, the landing.
    /// </summary>
    static void Play(Game game, int level)
    {
        // Scrolls the map to the level first, so the node to tap is there when the levels view
        // opens.
        game.Do("call MainViewManager.LevelMapPosition " + level);
        game.Do("call MainViewManager.OnLevelsViewEvent");
        game.Do("tap Node " + level);
        game.Do("call LevelStartPopup.OnClickButton");
        // Waits at most 20 times while the level loads; after that it returns anyway, and later
        // steps act on whatever state the game is in.
        for (int second = 0; second < 20 && GameController.Instance.IsLoadingLevel; second++)
        {
            game.Do("wait 1");
        }
    }

    /// <summary>
    /// The board has met the level's goals with these points: the win runs to the completed view.
    /// </summary>
    static void MeetGoals(Game game, int points)
    {
        // Copies every goal into the achievements so that each goal reads as met before the win
        // runs.
        GameController controller = GameController.Instance;
        LevelData goals = controller.levelData;
        LevelData done = controller.currentLevelAchievments;
        done.makeNSteps = goals.makeNSteps;
        done.burnNLines = goals.burnNLines;
        // Goal 250 with points 300 gives 300; goal 500 with points 300 gives 500, so the win never
        // falls below the goal.
        done.earnNPoints = Math.Max(goals.earnNPoints, points);
        // Goes by index, so the achievements list needs at least as many object conditions as the
        // goals.
        for (int i = 0; i < goals.objectsCondition.Count; i++)
        {
            done.objectsCondition[i].amount = goals.objectsCondition[i].amount;
        }
        controller.ContinueWin();
        // Gives the win time to reach the completed view, which tests then find with "show".
        game.Do("wait 20");
    }

    /// <summary>
    /// An empty first value means the test stays on the main screen; otherwise it first opens the
    /// map or the settings and signs in from there.
    /// </summary>
    [Theory]
    [InlineData("", "MainScreenView.OnFacebookLoginEvent")]
    [InlineData("MainScreenView.OnPlayEvent", "LevelMapUI.OnLoginEvent")]
    [InlineData("MainScreenView.OnSettingsEvent", "SettingsView.OnFacebookLoginEvent")]
    public void LogsInFromEachScreenAndOutFromSettings(string open, string login)
    {
        using (Game game = new Game())
        {
            Assert.True(MainLoginButton);
            if (open != "")
            {
                game.Do("call " + open);
            }
            game.Do("call " + login);
            Assert.True(FacebookController.IsAuthenticated);
            Assert.Contains("popup: loginCompletePopup", game.Do("show"));
            game.Do("call LoginCompletePopup.OnCloseEvent");
            game.Do("call MainViewManager.OnLevelsViewEvent");
            Assert.False(UnityEngine.Object.FindObjectOfType<LevelMapUI>().buttonLogin.activeSelf);
            game.Do("call MainViewManager.OnMainScreenViewEvent");
            Assert.False(MainLoginButton);
            game.Do("call MainScreenView.OnSettingsEvent");
            Assert.Contains("buttonLogin: btn_facebook_logout", game.Do("show"));
            game.Do("call SettingsView.OnFacebookLoginEvent");
            Assert.False(FacebookController.IsAuthenticated);
            // The trailing newline tells the signed-out label apart from "btn_facebook_logout",
            // which also begins with "btn_facebook".
            Assert.Contains("buttonLogin: btn_facebook\n", game.Do("show"));
            game.Do("call SettingsView.OnCloseSettingsEvent");
            Assert.True(MainLoginButton);
        }
    }

    [Fact]
    public void RefusedLoginLeavesTheButtonToTryAgain()
    {
        using (Game game = new Game())
        {
            // With permissions refused, the fake's sign-in fails; the button and its login label
            // must remain.
            Facebook.instance.grantsPermissions = false;
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Assert.False(FacebookController.IsAuthenticated);
            Assert.True(MainLoginButton);
            string screen = game.Do("show");
            Assert.Contains("buttonLogin: lbl_facebook_login", screen);
            Assert.DoesNotContain("loginCompletePopup", screen);
        }
    }

    [Fact]
    public void FirstLoginGivesItsEnergyOnce()
    {
        using (Game game = new Game())
        {
            // Energy is lowered before sign-in so the reward shows as a rise from a known value.
            EnergySystem.Instance.currentEnergy -= 5;
            int energy = EnergySystem.Instance.currentEnergy;
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Assert.Contains("energyLabel: +" + GameSettings.facebookLoginRewardInBozons, game.Do("show"));
            Assert.Equal(energy + GameSettings.facebookLoginRewardInBozons, EnergySystem.Instance.currentEnergy);
            game.Do("call LoginCompletePopup.OnCloseEvent");
            game.Do("call MainScreenView.OnSettingsEvent");
            // Signs out and then in again; this second sign-in must show the repeat label and give
            // no further energy.
            game.Do("call SettingsView.OnFacebookLoginEvent");
            game.Do("call SettingsView.OnFacebookLoginEvent");
            Assert.Contains("textLabel1: lbl_connected_repeat1", game.Do("show"));
            Assert.Equal(energy + GameSettings.facebookLoginRewardInBozons, EnergySystem.Instance.currentEnergy);

            // The session the device kept signs in at start, without the popup.
            game.Restart();
            Assert.True(FacebookController.IsAuthenticated);
            Assert.DoesNotContain("loginCompletePopup", game.Do("show"));
            Assert.Equal(energy + GameSettings.facebookLoginRewardInBozons, EnergySystem.Instance.currentEnergy);
        }
    }

    // The account's friends (stubs/Facebook/friends.json) stand on the highest level each has a
    // score on, one without scores nowhere, and the player on the last opened level.
    [Fact]
    public void FriendsStandOnTheirLevelsOnTheMap()
    {
        using (Game game = new Game())
        {
            // Dan has no scores, so he must not appear on the map, while Cleo, Ann and Ben come
            // from the account's friends file.
            Facebook.instance.friends.Add(new Facebook.Account { id = "friend2", name = "Dan" });
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            game.Do("call LoginCompletePopup.OnCloseEvent");
            game.Do("call MainScreenView.OnPlayEvent");
            Assert.Contains("map: 1 open [Local Player], 2 locked [Cleo], 3 locked [Ann], 4 locked, 5 locked [Ben], 6 locked,", game.Do("show"));
            game.Do("call LevelMapUI.OnSettingsEvent");
            game.Do("call SettingsView.OnFacebookLoginEvent");
            game.Do("call SettingsView.OnCloseSettingsEvent");
            // After signing out in the settings, the map shows no names at all, not even the local
            // player.
            Assert.Contains("map: 1 open, 2 locked, 3 locked, 4 locked, 5 locked, 6 locked,", game.Do("show"));
        }
    }

    [Fact]
    public void FriendsStandOnTheMapAfterTheSceneReloads()
    {
        using (Game game = new Game())
        {
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            game.Do("call LoginCompletePopup.OnCloseEvent");
            // Reloading the main menu rebuilds the scene, and the friends must be placed on the
            // map again.
            game.Do("call DontDestroyableObject.LoadMainMenu");
            game.Do("call MainScreenView.OnPlayEvent");
            Assert.Contains("map: 1 open [Local Player], 2 locked [Cleo], 3 locked [Ann],", game.Do("show"));
        }
    }

    /// <summary>
    /// Plays the level and runs out of moves: the save-me popup declined, the failed view, the map.
    /// </summary>
    static void Lost(Game game, int level)
    {
        // Levels given to Lost must already be open, since Play taps the node to start it.
        Play(game, level);
        GameController.Instance.GameOver(FailType.OutOfMoves);
        game.Do("wait 2");
        // Declining the save-me popup leads to the failed view, and its menu button returns to the
        // map.
        game.Do("call SaveMePopup.OnEndLevelEvent");
        game.Do("call LevelFailedView.OnMenuLoadEvent");
    }

    [Fact]
    public void AutomaticLoginPromptAfterTheConfiguredLevelThenEveryFewLevels()
    {
        // The prompt first comes at level 3 and then every 2 levels. Here a loss at 3 gives no
        // prompt, a win at 3 followed by the map signs in, and after signing out the second of two
        // losses signs in again.
        using (Game game = new Game("{\"facebookSyncAfterLevel\":3,\"facebookSyncRepeatLevels\":2}"))
        {
            Passed(game, 100, 1, 2);
            Lost(game, 3);
            Assert.False(FacebookController.IsAuthenticated);
            Play(game, 3);
            MeetGoals(game, 300);
            game.Do("call LevelCompletedView.OnMenuLoadEvent");
            Assert.True(FacebookController.IsAuthenticated);
            Assert.Contains("popup: loginCompletePopup", game.Do("show"));
            game.Do("call LoginCompletePopup.OnCloseEvent");

            // Signed out, the prompt comes back after every second level.
            game.Do("call LevelMapUI.OnSettingsEvent");
            game.Do("call SettingsView.OnFacebookLoginEvent");
            game.Do("call SettingsView.OnCloseSettingsEvent");
            Lost(game, 3);
            Assert.False(FacebookController.IsAuthenticated);
            Lost(game, 3);
            Assert.True(FacebookController.IsAuthenticated);
        }
    }

    [Fact]
    public void NewBestScoreIsSent()
    {
        using (Game game = new Game())
        {
            // The win before sign-in sends nothing. Afterwards 120 is sent, and the lower 90
            // doesn't replace it.
            Won(game, 1, 70);
            Assert.Empty(Facebook.instance.user.scores);
            game.Do("call MainViewManager.OnMainScreenViewEvent");
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Won(game, 1, 120);
            Won(game, 1, 90);
            Assert.Equal(120, Facebook.instance.user.scores[1]);
        }
    }

    [Theory]
    [InlineData("LevelCompletedView.OnShareEvent", "best_score 1 120")]
    [InlineData("AllLevelsCompletedView.OnShareButton", "all_levels_completed 12")]
    [InlineData("ShipUnlockView.OnShareButtonClick", "ship ")]
    [InlineData("CharacterUnlockView.OnShareButtonClick", "character ")]
    public void SharingGoesThroughTheController(string share, string story)
    {
        using (Game game = new Game())
        {
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            game.Do("call LoginCompletePopup.OnCloseEvent");
            // The view is chosen by the class part of the share name, for example "ShipUnlockView"
            // from "ShipUnlockView.OnShareButtonClick".
            switch (share.Split('.')[0])
            {
                case "LevelCompletedView":
                    Won(game, 1, 120);
                    break;
                case "AllLevelsCompletedView":
                    game.Do("call MainViewManager.OnAllLevelsCompletedViewEvent");
                    break;
                case "ShipUnlockView":
                    // The second ship and the second character are used; their share stories are
                    // checked only by prefix.
                    MainViewManager.Instance.OnUnlockShipView(ShipsController.Instance.shipList[1]);
                    break;
                default:
                    MainViewManager.Instance.OnUnlockCharacterView(PlayersController.Instance.playerCharacterList[1], null);
                    break;
            }
            game.Do("call " + share);
            // Assert.Single requires exactly one story, so sharing must not post twice.
            Assert.StartsWith(story, Assert.Single(Facebook.instance.stories));
        }
    }

    [Fact]
    public void SharingSignedOutSignsInFirst()
    {
        using (Game game = new Game())
        {
            // No sign-in beforehand: the share itself has to sign in and still post its one story.
            game.Do("call MainViewManager.OnAllLevelsCompletedViewEvent");
            game.Do("call AllLevelsCompletedView.OnShareButton");
            Assert.True(FacebookController.IsAuthenticated);
            Assert.Equal(new[] { "all_levels_completed 12" }, Facebook.instance.stories);
        }
    }

    [Fact]
    public void LoginUploadsProgressAndAFreshDeviceAdoptsItOnTheMap()
    {
        string account;
        using (Game game = new Game())
        {
            account = game.account;
            Passed(game, 800, 1, 2);
            // Sign-in uploads the passed levels 1 and 2 with 800 points each for this account.
            game.Do("call MainScreenView.OnFacebookLoginEvent");
        }
        using (Game game = new Game(account: account))
        {
            game.Do("call MainScreenView.OnPlayEvent");
            // The fresh device shows only level 1 open before it signs in.
            Assert.Equal(NodeState.OPEN, Node(1).State);
            game.Do("call LevelMapUI.OnLoginEvent");
            // A device with no progress of its own takes the cloud's without asking, so no desync
            // popup appears.
            Assert.DoesNotContain("desyncPopup", game.Do("show"));
            Assert.Equal(800, LevelStateManager.Instance.GetLevelPoints(2));
            Assert.Equal(NodeState.PASSED, Node(1).State);
            Assert.Equal(NodeState.PASSED, Node(2).State);
            Assert.Equal(NodeState.OPEN, Node(3).State);
        }
    }

    [Theory]
    [InlineData("Cloud", true)]
    [InlineData("Local", false)]
    public void DeviceWithProgressOfItsOwnAsksWhichToKeep(string choice, bool cloud)
    {
        string account;
        using (Game game = new Game())
        {
            account = game.account;
            Passed(game, 900, 1, 2);
            game.Do("call MainScreenView.OnFacebookLoginEvent");
        }
        using (Game game = new Game(account: account))
        {
            // Local progress is level 1 at 100 against the cloud's level 2 at 900, so sign-in must
            // ask which to keep.
            Passed(game, 100, 1);
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            string screen = game.Do("show");
            Assert.Contains("popup: desyncPopup", screen);
            Assert.Contains("localLevel: 1", screen);
            Assert.Contains("cloudLevel: 2", screen);
            // The tap names the choice button, "Cloud" or "Local".
            game.Do("tap " + choice);
            game.Do("wait 1");
            Assert.DoesNotContain("desyncPopup", game.Do("show"));
            Assert.Equal(cloud, State(2) == NodeState.PASSED);
        }
        // A third device checks what the server kept: with Local, level 2 isn't passed and level 1
        // has 100.
        using (Game game = new Game(account: account))
        {
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Assert.Equal(cloud, State(2) == NodeState.PASSED);
            Assert.Equal(cloud ? 900 : 100, LevelStateManager.Instance.GetLevelPoints(1));
        }
    }

    [Theory]
    [InlineData("level")]
    [InlineData("purchase")]
    public void LevelResultAndPurchaseSyncTheProgress(string trigger)
    {
        string account;
        using (Game game = new Game())
        {
            account = game.account;
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            game.Do("call LoginCompletePopup.OnCloseEvent");
            if (trigger == "level")
            {
                Won(game, 1, 120);
            }
            else
            {
                LevelStateManager.Instance.SetState(1, NodeState.PASSED);
                // The remove-ads purchase is started from the main screen; ShopTests then
                // completes it as paid.
                ShopTests.Silencing("purchaseFailedEvent", () => game.Do("call MainScreenView.OnRemoveAdsEvent"));
                ShopTests.Paid(game.play, ShopTests.Purchase("remove_ads"));
                Assert.True(UnityAdsController.Instance.IsAdsRemoved);
            }
        }
        // A new device that sees level 1 passed after sign-in shows the level result or the
        // purchase uploaded it.
        using (Game game = new Game(account: account))
        {
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Assert.Equal(NodeState.PASSED, State(1));
        }
    }

    [Fact]
    public void ProgressOverwrittenElsewhereSinceAsksWhichToKeep()
    {
        using (Game first = new Game())
        {
            Passed(first, 100, 1);
            first.Do("call MainScreenView.OnFacebookLoginEvent");
            // Another device takes that progress and, a second later, uploads a win of its own.
            System.Threading.Thread.Sleep(1100);
            using (Game second = new Game(account: first.account))
            {
                second.Do("call MainScreenView.OnFacebookLoginEvent");
                Won(second, 2, 120);
            }
            // Points the restart back at the first device's data, after the second device ran in
            // between.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", first.play.dataDir);
            // The second game's Dispose replaced the Facebook fake, so the first account's id has
            // to be set again.
            Facebook.instance.user.id = first.account;
            first.Restart();
            string screen = first.Do("show");
            Assert.Contains("popup: desyncPopup", screen);
            // The cloud now holds the second device's level 2 win, newer than what the first
            // device last synced.
            Assert.Contains("cloudLevel: 2", screen);
        }
    }

    [Fact]
    public void DeviceLinkedToAnotherAccountStillSyncs()
    {
        string other;
        using (Game game = new Game())
        {
            other = game.account;
            Passed(game, 900, 1);
            game.Do("call MainScreenView.OnFacebookLoginEvent");
        }
        using (Game game = new Game())
        {
            // The device first links to its own new account, then switches to the earlier account
            // and restarts.
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Facebook.instance.user.id = other;
            game.Restart();
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            // The earlier account's 900 points arrive even though this device was linked to
            // another account first.
            Assert.Equal(900, LevelStateManager.Instance.GetLevelPoints(1));
        }
    }

    [Fact]
    public void WinReportsTheLevelToTheLeaderboard()
    {
        using (Game game = new Game())
        {
            Passed(game, 100, 1, 2);
            Play(game, 3);
            MeetGoals(game, 300);
            Assert.StartsWith("view: levelCompleteView", game.Do("show"));
            // The fake social platform records each request; a win on level 3 reports exactly one
            // score, 3, to "levels".
            Assert.Equal(new[] { "score levels 3" }, ((LocalPlatform)Social.Active).requests);
        }
    }

    [Fact]
    public void MainScreenOpensLeaderboardAndAchievements()
    {
        using (Game game = new Game())
        {
            game.Do("tap Leaderboard");
            game.Do("tap Achievements");
            Assert.Equal(new[] { "leaderboard levels", "achievements" }, ((LocalPlatform)Social.Active).requests);
        }
    }

    /// <summary>
    /// Settings that let interstitials show from early on; with no settings the defaults show none
    /// within these levels.
    /// </summary>
    const string AdsAllowed = "{\"adsFirstLaunchDelay\":0,\"adsGamesPlayedDelay\":2,\"adsStartShowAfterLevel\":1,\"adsRewardableSequence\":0}";

    [Theory]
    [InlineData(AdsAllowed, false, 1)]
    [InlineData(AdsAllowed, true, 0)]
    [InlineData(null, false, 0)]
    public void InterstitialsAfterLevelsAsTheSettingsAllow(string settings, bool removed, int shown)
    {
        using (Game game = new Game(settings))
        {
            Advertisement.shown.Clear();
            UnityAdsController.Instance.IsAdsRemoved = removed;
            EnergySystem.Instance.currentEnergy -= 5;
            Won(game, 1, 50);
            Assert.Empty(Advertisement.shown);
            // Levels 1 to 4 are won in a row, each after returning to the map from the completed
            // view. With AdsAllowed and ads not removed, exactly one interstitial shows over them.
            for (int level = 2; level <= 4; level++)
            {
                game.Do("call LevelCompletedView.OnMenuLoadEvent");
                Won(game, level, 50);
            }
            Assert.Equal(shown, Advertisement.shown.Count);
        }
    }

    [Theory]
    [InlineData(50, true, true)]
    [InlineData(50, false, false)]
    [InlineData(150, true, false)]
    public void CompletedViewOffersARewardedAdWhenOneIsReady(int points, bool ready, bool offered)
    {
        using (Game game = new Game())
        {
            // fill decides whether the fake has a rewarded ad ready. It is static state, so the
            // finally block sets it back to true for later tests.
            Advertisement.fill = ready;
            try
            {
                EnergySystem.Instance.currentEnergy -= 5;
                Won(game, 1, points);
                // With 150 points no ad is offered even when one is ready; with 50 points, only
                // when one is ready.
                Assert.Equal(offered, MainViewManager.Instance.levelCompleteView.GetComponent<LevelCompletedView>().WatchAd.activeSelf);
                if (offered)
                {
                    int energy = EnergySystem.Instance.currentEnergy;
                    game.Do("tap WatchAd");
                    // Watching the ad adds the configured energy reward and shows the reward
                    // popup.
                    Assert.Equal(energy + GameSettings.adsEnergyReward, EnergySystem.Instance.currentEnergy);
                    Assert.Contains("popup: energyRewardPopup", game.Do("show"));
                }
            }
            finally
            {
                Advertisement.fill = true;
            }
        }
    }

    /// <summary>
    /// Settings with no start delay and no games-played wait, so the map's second opening can show
    /// an ad.
    /// </summary>
    const string ChartboostAllowed = "{\"chartBoostAdDelayAtStart\":0,\"chartBoostSessionStart\":1,\"chartBoostAdGamesPlayedCount\":0}";

    [Theory]
    [InlineData(ChartboostAllowed, false, 1)]
    [InlineData(ChartboostAllowed, true, 0)]
    [InlineData(null, false, 0)]
    public void ChartboostInterstitialWhenTheMapOpens(string settings, bool removed, int shown)
    {
        using (Game game = new Game(settings))
        {
            Chartboost.shown.Clear();
            UnityAdsController.Instance.IsAdsRemoved = removed;
            // The map is opened twice with a return between; the count tells whether an ad came
            // with the openings.
            game.Do("call MainScreenView.OnPlayEvent");
            game.Do("call LevelMapUI.OnBackEvent");
            game.Do("call MainScreenView.OnPlayEvent");
            Assert.Equal(shown, Chartboost.shown.Count);
        }
    }

    [Theory]
    [InlineData(3, true)]
    [InlineData(4, false)]
    public void TapjoyReportsItsActionAfterTheConfiguredLevel(int after, bool reported)
    {
        // Cleared before the Game is built, since Connect is recorded at start and has to be the
        // first call.
        Tapjoy.calls.Clear();
        using (Game game = new Game("{\"showTapjoyAfterLevel\":" + after + "}"))
        {
            Assert.Equal("Connect", Tapjoy.calls.First());
            Assert.True(Tapjoy.IsConnected);
            Passed(game, 100, 1, 2);
            Play(game, 3);
            MeetGoals(game, 300);
            // A win on level 3 reports the action when the setting is 3 but not when it is 4.
            Assert.Equal(reported, Tapjoy.calls.Contains("ActionComplete " + GameSettings.tapjoyEventId));
        }
    }

    [Fact]
    public void MobileAppTrackingMeasuresTheSession()
    {
        // Cleared first, so the session measure recorded at start is the last call.
        MATBinding.calls.Clear();
        using (Game game = new Game())
        {
            Assert.Equal("MeasureSession", MATBinding.calls.Last());
        }
    }

    [Fact]
    public void ProgressionStartsCompletesAndFailsPerLevelWithItsScore()
    {
        using (Game game = new Game())
        {
            Passed(game, 100, 1, 2);
            GameAnalytics.events.Clear();
            Play(game, 3);
            MeetGoals(game, 300);
            Play(game, 3);
            // The points shown in the fail event, 40, come from the achievements at game over.
            GameController.Instance.currentLevelAchievments.earnNPoints = 40;
            GameController.Instance.GameOver(FailType.OutOfMoves);
            game.Do("wait 2");
            game.Do("call SaveMePopup.OnEndLevelEvent");
            Assert.StartsWith("view: levelFailedView", game.Do("show"));
            // Two starts, a complete and a fail, in that order. Dropping index 1, the complete
            // whose score varies, leaves the three fixed strings, with the level padded to "003".
            string[] progression = GameAnalytics.events.Where(e => e.StartsWith("Progression")).ToArray();
            Assert.Equal(4, progression.Length);
            Assert.Equal(new[] { "Progression Start 003 0", "Progression Start 003 0", "Progression Fail 003 40" }, progression.Where((e, i) => i != 1));
            Assert.StartsWith("Progression Complete 003 ", progression[1]);
            // The complete's score is the fourth word and must be at least the 300 met by
            // MeetGoals.
            Assert.True(int.Parse(progression[1].Split(' ')[3]) >= 300);
        }
    }

    [Theory]
    [InlineData(FailType.OutOfMoves, "SaveMePopup.OnBuyEvent", "SAVE_ME_MOVES:levelIndex 3")]
    [InlineData(FailType.OutOfTime, "SaveMePopup.OnBuyEvent", "SAVE_ME_TIME:levelIndex 3")]
    [InlineData(FailType.Blocked, "BlockedPopup.OnActivateEvent", "BLOCKED_MEGAJUMP:levelIndex 3")]
    [InlineData(null, "PauseLevelPopup.OnRestartEvent", "LEVEL_RESTART:levelIndex 3")]
    public void TriggersLogTheirDesignEvents(FailType? fail, string choice, string design)
    {
        using (Game game = new Game())
        {
            Passed(game, 100, 1, 2);
            Play(game, 3);
            GameAnalytics.events.Clear();
            // A null fail type stands for quitting through the HUD, which opens the pause popup
            // whose restart is then pressed.
            if (fail == null)
            {
                game.Do("call HUD.OnQuitLevelEvent");
            }
            else
            {
                GameController.Instance.GameOver(fail.Value);
                game.Do("wait 2");
            }
            game.Do("call " + choice);
            // Events are cleared after the level loads, so only the choice's own design event and
            // what follows it are searched.
            Assert.Contains("Design " + design, GameAnalytics.events);
        }
    }

    [Fact]
    public void DesignEventWithTwoTextValuesSendsItsNumbers()
    {
        using (Game game = new Game())
        {
            GameAnalytics.events.Clear();
            // Three text values give "Design MENU::levelsView:sessionNumber 2": the name, then the
            // two scene values joined, then the number.
            AnaliticsManager.Instance.LogEvent("MENU", new Dictionary<string, string> { { "menuScene", "mainScreenView" }, { "lastScene", "levelsView" }, { "sessionNumber", "2" } });
            Assert.Equal(new[] { "Design MENU::levelsView:sessionNumber 2" }, GameAnalytics.events);
        }
    }

    [Fact]
    public void SessionEndReportsItsNumberAndLength()
    {
        using (Game game = new Game())
        {
            // The first quit ends session 1; after the restart the list is cleared, so only
            // session 2's end events remain.
            EngineHost.Quit();
            game.Restart();
            GameAnalytics.events.Clear();
            EngineHost.Quit();
            Assert.Contains("Design SESSION_END:sessionNumber 2", GameAnalytics.events);
            // The session lasts well under a minute, so its length rounds to 0.
            Assert.Contains("Design SESSION_END:sessionDurationMin 0", GameAnalytics.events);
        }
    }
}
