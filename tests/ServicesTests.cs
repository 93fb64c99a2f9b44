using System;
using System.Collections;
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
        public readonly Play play = new Play(false);
        public readonly string account;
        Hashtable restore;

        public Game(string settings = null, string account = null)
        {
            this.account = account ?? "fb" + Guid.NewGuid().ToString("N");
            Facebook.instance = new Facebook();
            Facebook.instance.user.id = this.account;
            if (settings != null)
            {
                PlayerPrefs.SetString("gameSettings", settings);
            }
            play.Start();
            if (settings != null)
            {
                Hashtable before = MiniJSON.jsonEncode(typeof(GameSettings).GetField("settingsData", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).hashtableFromJson();
                restore = new Hashtable();
                foreach (object key in settings.hashtableFromJson().Keys)
                {
                    restore[key] = before[key];
                }
                Settings(settings);
            }
        }

        public string Do(string command)
        {
            return play.Do(command);
        }

        /// <summary>
        /// The settings reply arriving through GameSettings' own download path.
        /// </summary>
        public static void Settings(string json)
        {
            SettingsResponse response = new SettingsResponse();
            response.FromJson(("{\"c\":200,\"d\":" + json + "}").hashtableFromJson());
            typeof(GameSettings).GetMethod("OnDownloadSuccess", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(UnityEngine.Object.FindObjectOfType<GameSettings>(), new object[] { response });
        }

        public void Dispose()
        {
            if (restore != null)
            {
                Settings(MiniJSON.jsonEncode(restore));
            }
            Facebook.instance = new Facebook();
            play.Dispose();
        }
    }

    static bool MainLoginButton
    {
        get { return MainViewManager.Instance.mainScreenView.GetComponent<MainScreenView>().buttonLogin.activeSelf; }
    }

    static NodeState State(int level)
    {
        return LevelStateManager.Instance.GetLevelState(level);
    }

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
            game.Do("call MainViewManager.OnMainScreenViewEvent");
            Assert.False(MainLoginButton);
            game.Do("call MainScreenView.OnSettingsEvent");
            Assert.Contains("buttonLogin: btn_facebook_logout", game.Do("show"));
            game.Do("call SettingsView.OnFacebookLoginEvent");
            Assert.False(FacebookController.IsAuthenticated);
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
            Facebook.instance.grantsPermissions = false;
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Assert.False(FacebookController.IsAuthenticated);
            Assert.True(MainLoginButton);
            string screen = game.Do("show");
            Assert.Contains("label: lbl_facebook_login", screen);
            Assert.DoesNotContain("loginCompletePopup", screen);
        }
    }

    [Fact]
    public void FirstLoginGivesItsEnergyOnce()
    {
        using (Game game = new Game())
        {
            EnergySystem.Instance.currentEnergy -= 5;
            int energy = EnergySystem.Instance.currentEnergy;
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Assert.Contains("energyLabel: +" + GameSettings.facebookLoginRewardInBozons, game.Do("show"));
            Assert.Equal(energy + GameSettings.facebookLoginRewardInBozons, EnergySystem.Instance.currentEnergy);
            game.Do("call LoginCompletePopup.OnCloseEvent");
            game.Do("call MainScreenView.OnSettingsEvent");
            game.Do("call SettingsView.OnFacebookLoginEvent");
            game.Do("call SettingsView.OnFacebookLoginEvent");
            Assert.Contains("textLabel1: lbl_connected_repeat1", game.Do("show"));
            Assert.Equal(energy + GameSettings.facebookLoginRewardInBozons, EnergySystem.Instance.currentEnergy);

            // The session the device kept signs in at start, without the popup.
            game.play.Start();
            Assert.True(FacebookController.IsAuthenticated);
            Assert.DoesNotContain("loginCompletePopup", game.Do("show"));
            Assert.Equal(energy + GameSettings.facebookLoginRewardInBozons, EnergySystem.Instance.currentEnergy);
        }
    }

    static void Pass(int level, int points)
    {
        LevelStateManager.Instance.SetState(level, NodeState.PASSED);
        LevelStateManager.Instance.SetPoints(level, points);
    }

    [Fact]
    public void LoginUploadsProgressAndAFreshDeviceAdoptsIt()
    {
        string account;
        using (Game game = new Game())
        {
            account = game.account;
            Pass(1, 900);
            Pass(2, 800);
            game.Do("call MainScreenView.OnFacebookLoginEvent");
        }
        using (Game game = new Game(account: account))
        {
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Assert.DoesNotContain("desyncPopup", game.Do("show"));
            Assert.Equal(NodeState.PASSED, State(2));
            Assert.Equal(800, LevelStateManager.Instance.GetLevelPoints(2));
        }
    }

    [Theory]
    [InlineData("Cloud", 2)]
    [InlineData("Local", 1)]
    public void DeviceWithProgressOfItsOwnAsksWhichToKeep(string choice, int kept)
    {
        string account;
        using (Game game = new Game())
        {
            account = game.account;
            Pass(1, 900);
            Pass(2, 800);
            game.Do("call MainScreenView.OnFacebookLoginEvent");
        }
        using (Game game = new Game(account: account))
        {
            Pass(1, 100);
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            string screen = game.Do("show");
            Assert.Contains("popup: desyncPopup", screen);
            Assert.Contains("localLevel: 1", screen);
            Assert.Contains("cloudLevel: 2", screen);
            game.Do("call DesyncPopup." + choice);
            Assert.DoesNotContain("desyncPopup", game.Do("show"));
            Assert.Equal(kept == 2, State(2) == NodeState.PASSED);
        }
        using (Game game = new Game(account: account))
        {
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Assert.Equal(kept == 2, State(2) == NodeState.PASSED);
            Assert.Equal(kept == 2 ? 900 : 100, LevelStateManager.Instance.GetLevelPoints(1));
        }
    }

    [Fact]
    public void DeviceLinkedToAnotherAccountStillSyncs()
    {
        string other;
        using (Game game = new Game())
        {
            other = game.account;
            Pass(1, 900);
            game.Do("call MainScreenView.OnFacebookLoginEvent");
        }
        using (Game game = new Game())
        {
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Facebook.instance.user.id = other;
            game.play.Start();
            game.Do("call MainScreenView.OnFacebookLoginEvent");
            Assert.Equal(NodeState.PASSED, State(1));
            Assert.Equal(900, LevelStateManager.Instance.GetLevelPoints(1));
        }
    }

    [Fact]
    public void MainScreenOpensLeaderboardAndAchievements()
    {
        using (Game game = new Game())
        {
            game.Do("call MainScreenView.OnLiderBoardShow");
            game.Do("call MainScreenView.OnAchievementsShow");
            Assert.Equal(new[] { "leaderboard levels", "achievements" }, ((LocalPlatform)Social.Active).requests);
        }
    }

    [Fact]
    public void StartConnectsTapjoyAndMeasuresTheSession()
    {
        Tapjoy.calls.Clear();
        MATBinding.calls.Clear();
        using (Game game = new Game())
        {
            Assert.Contains("Connect", Tapjoy.calls);
            Assert.True(Tapjoy.IsConnected);
            Assert.Equal("MeasureSession", MATBinding.calls.Last());
        }
    }

    [Fact]
    public void SessionEndReportsItsNumberAndLength()
    {
        using (Game game = new Game())
        {
            EngineHost.Quit();
            game.play.Start();
            GameAnalytics.events.Clear();
            EngineHost.Quit();
            Assert.Contains("Design SESSION_END:sessionNumber 2", GameAnalytics.events);
            Assert.Contains("Design SESSION_END:sessionDurationMin 0", GameAnalytics.events);
        }
    }
}
