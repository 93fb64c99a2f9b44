/*
 * Drives the game's screens through a Play harness that taps named objects, calls handlers by
 * name, types into fields, presses keys, advances time, and prints the current view and its popups
 * as text for the assertions to search. Each test opens its own Play in a using block. Helpers
 * such as Progress write level states and points into LevelStateManager before Start, so the map,
 * nodes, stars and popups are built from that progress. Several tests call Start a second time on
 * the same Play and then check stored settings, counters or dialogs, relying on the game beginning
 * again from what was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreensTests
{
    /// <summary>
    /// A node's tap target is this prefix plus a level number, as in "tap " + Map + 1.
    /// </summary>
    const string Map = "Node ";
    /// <summary>
    /// A button name appended to this path gives the tap target of that button inside the level
    /// start popup.
    /// </summary>
    const string StartPopup = "PopupStack/levelStartPopup(Clone)/";

    /// <summary>
    /// Looks up the map object for a level number through LevelMapLevels; tests read its position
    /// and its LevelMapNode component.
    /// </summary>
    static GameObject Node(int level)
    {
        return LevelMapLevels.Instance.GetLevelMapNode(level);
    }

    /// <summary>
    /// Read again on every access, so a value stored before a drag or scroll can be compared with
    /// one read after it.
    /// </summary>
    static float CameraY
    {
        get { return LevelMapCamera.Instance.cameraTransform.position.y; }
    }

    // The map's height in world units at a share of its length.
    static float MapY(float percentage)
    {
        // The share is multiplied by the map's length and by its world scale on y. Example:
        // MapY(100f / Distance) gives 100 * lossyScale.y, which is the world height of 100 map
        // units.
        return percentage * LevelMapLevels.Instance.Distance * LevelMapLevels.Instance.transform.lossyScale.y;
    }

    // A returning player who has passed the first levels (and has those points on each).
    static Play Progress(int passed, int points = 0)
    {
        // The Play is created first but started only after the states are written, so the game
        // starts on the seeded progress.
        Play play = new Play();
        // Levels 1 to passed all get the same points. With passed = 0 the loop does nothing and
        // the progress stays fresh.
        for (int level = 1; level <= passed; level++)
        {
            LevelStateManager.Instance.SetState(level, NodeState.PASSED);
            LevelStateManager.Instance.SetPoints(level, points);
        }
        // Characte_2's unlock view (level 10) was seen before.
        PlayerPrefs.SetInt("Characte_2_show", 1);
        // The next level is opened only when one exists. With every level passed, nothing is set
        // OPEN.
        if (passed < LevelStateManager.Instance.levelsAmount)
        {
            LevelStateManager.Instance.SetState(passed + 1, NodeState.OPEN);
        }
        // The caller owns the returned Play and disposes it through its using block.
        play.Start();
        return play;
    }

    /// <summary>
    /// Counts live components of type T in the scene, so a duplicated popup shows up as a count
    /// above one.
    /// </summary>
    static int Popups<T>() where T : Component
    {
        return Object.FindObjectsOfType<T>().Length;
    }

    /// <summary>
    /// A positive dy moves the map camera up the path and a negative dy moves it back toward the
    /// start, as the drag tests below show.
    /// </summary>
    static void Drag(GameObject target, float dy)
    {
        UICamera.Drag(target, new Vector2(0f, dy));
    }

    // Level 1 started from the map, its goals popup closed and the ship landed.
    static void PlayLevel1(Play play)
    {
        // The steps must run in this order: the node exists only once the map is shown, and
        // OnClickButton acts on the popup that the node tap opened.
        play.Do("tap mainScreenView/Play");
        play.Do("tap " + Map + 1);
        play.Do("call LevelStartPopup.OnClickButton");
        play.Do("wait 8");
    }

    /// <summary>
    /// Only one value exists; it is passed as the subview argument to ShowView.
    /// </summary>
    enum Subview { Second }

    // A screen that has screens of its own: the first is its default, the second its subview.
    class Screens : BaseViewManager
    {
        /// <summary>
        /// Handed back for every subview request.
        /// </summary>
        public GameObject second;

        /// <summary>
        /// subView's value is ignored, so any enum value selects the second screen.
        /// </summary>
        protected override GameObject GetSubView(System.Enum subView)
        {
            return second;
        }
    }

    /// <summary>
    /// Builds a screen with two child panels under MainViewManager's object. Everything starts
    /// inactive, so only the view managers decide what becomes visible.
    /// </summary>
    static Screens NewScreens()
    {
        GameObject root = new GameObject("screens", typeof(UIPanel));
        // Deactivating the root before AddComponent holds back the component's Awake and OnEnable
        // until a manager activates it.
        root.SetActive(false);
        root.transform.parent = MainViewManager.Instance.transform;
        Screens screens = root.AddComponent<Screens>();
        screens.defaultView = new GameObject("first", typeof(UIPanel));
        screens.second = new GameObject("second", typeof(UIPanel));
        // Both children are hidden, so which of defaultView and second ends up active shows what
        // ShowView picked.
        foreach (GameObject view in new[] { screens.defaultView, screens.second })
        {
            view.transform.parent = root.transform;
            view.SetActive(false);
        }
        return screens;
    }

    [Fact]
    public void MainScreenShowsFirstWithItsLabels()
    {
        using (Play play = new Play())
        {
            // show prints "view: name" first, then "object: text" label lines, and a "popup: name"
            // line for each open popup. Every assertion below relies on that format.
            string screen = play.Do("show");
            Assert.StartsWith("view: mainScreenView", screen);
            Assert.Contains("Play: btn_play", screen);
            Assert.Contains("Settings: btn_settings", screen);
            Assert.DoesNotContain("popup:", screen);
        }
    }

    // Levels 1 to 3 share one camera place; with every level passed the last level is in view.
    [Theory]
    [InlineData(0, 1, 3)]
    [InlineData(4, 5, 5)]
    [InlineData(12, 12, 12)]
    public void PlayOpensTheMapCentredOnTheLastOpenedLevel(int passed, int focus, int centred)
    {
        using (Play play = Progress(passed))
        {
            play.Do("tap mainScreenView/Play");
            // levelsView is accepted whether it is already current or recorded as the previous
            // view.
            Assert.Contains(MainViewManager.Instance.levelsView, new[] { MainViewManager.Instance.currentView, MainViewManager.Instance.previousView });
            // Compared to 3 decimals. Trace for passed 4: levels 1 to 4 are passed and level 5 is
            // opened, so the camera centres on node 5 and the focus circle sits on node 5 too.
            Assert.Equal(Node(centred).transform.position.y, CameraY, 3);
            // With all 12 passed no level is opened, so the focus stays on node 12.
            Assert.Equal(Node(focus).transform.position, LevelMapLevels.Instance.focusLevelCircle.transform.position);
        }
    }

    // The popup shows the level's energy cost, its goals and its moves or time limit.
    [Theory]
    [InlineData(0, 1, "energyRequired: 1", "label: 1")]
    [InlineData(3, 2, "energyRequired: 1", "label: 3", "time_movesStringLabel: lbl_start_moves", "time_movesResultLabel: 15")]
    [InlineData(11, 11, "energyRequired: 3", "label: 2", "time_movesStringLabel: lbl_start_time", "time_movesResultLabel: 60")]
    public void TappingAnOpenOrPassedNodeOpensItsLevelStartPopup(int passed, int level, params string[] shown)
    {
        using (Play play = Progress(passed))
        {
            play.Do("tap mainScreenView/Play");
            // Trace for passed 3, level 2: level 2 is already passed and still opens its popup,
            // which shows energy 1, label 3 and a moves limit of 15. The level 1 row checks no
            // limit line.
            play.Do("tap " + Map + level);
            string screen = play.Do("show");
            Assert.Contains("popup: levelStartPopup(Clone)", screen);
            Assert.All(shown, line => Assert.Contains(line, screen));
            Assert.Contains("buttonLabel: btn_play", screen);
            // The popup holds one CharacterItemShow per player character, whatever the progress.
            Assert.Equal(PlayersController.Instance.playerCharacterList.Count, PopupStack.CurrentPopup.GetComponentsInChildren<CharacterItemShow>().Length);
        }
    }

    [Fact]
    public void TappingALockedNodeOpensNothing()
    {
        using (Play play = new Play())
        {
            play.Do("tap mainScreenView/Play");
            // On fresh progress node 2 is locked, so the tap must leave no popup line in the show
            // output.
            play.Do("tap " + Map + 2);
            Assert.DoesNotContain("popup:", play.Do("show"));
            Assert.Equal(NodeState.LOCKED, Node(2).GetComponent<LevelMapNode>().State);
        }
    }

    // Points above zero show the stars; the second and third fill at the level's score2 and score3.
    [Theory]
    [InlineData(0, false, "star_small_notfull", "star_small_notfull")]
    [InlineData(60, true, "star_small_notfull", "star_small_notfull")]
    [InlineData(100, true, "star_small_full", "star_small_notfull")]
    [InlineData(150, true, "star_small_full", "star_small_full")]
    public void NodesShowTheirNumberStateAndStars(int points, bool stars, string second, string third)
    {
        // Progress(1, points) passes level 1 with those points, opens level 2 and leaves level 3
        // as it was.
        using (Play play = Progress(1, points))
        {
            play.Do("tap mainScreenView/Play");
            LevelMapNode passed = Node(1).GetComponent<LevelMapNode>();
            Assert.Equal("1", passed.levelNumberLabel.text);
            Assert.Equal(NodeState.PASSED, passed.State);
            Assert.Equal(passed.colorPassed, passed.circleSprite.color);
            // The rows bound the thresholds: with 60 points the stars show but the second is
            // empty, so score2 is above 60; with 100 the second fills and the third does not, so
            // score2 <= 100 < score3 <= 150.
            Assert.Equal(stars, passed.starsRoot.activeSelf);
            Assert.Equal(second, passed.starSprite2.spriteName);
            Assert.Equal(third, passed.starSprite3.spriteName);
            LevelMapNode open = Node(2).GetComponent<LevelMapNode>();
            Assert.Equal(NodeState.OPEN, open.State);
            Assert.Equal(open.colorOpened, open.circleSprite.color);
            Assert.Equal(NodeState.LOCKED, Node(3).GetComponent<LevelMapNode>().State);
        }
    }

    [Fact]
    public void DraggingOrScrollingMovesTheMapCameraAlongItsPath()
    {
        using (Play play = new Play())
        {
            play.Do("tap mainScreenView/Play");
            float start = CameraY;
            // Three drags of 100 each on a node, which forwards the drag to the map.
            for (int i = 0; i < 3; i++)
            {
                Drag(Node(3), 100f);
            }
            // Releasing the press ends the drag, and the wait lets the camera settle before it is
            // measured.
            UICamera.Press(Node(3), false);
            play.Do("wait 1");
            // The bound is half of one 100-unit drag in world units, well below the full three
            // drags.
            Assert.True(CameraY > start + MapY(100f / LevelMapLevels.Instance.Distance) / 2);
            float dragged = CameraY;
            // A negative scroll moves the camera back down. The x check shows that movement stays
            // on the y axis.
            UICamera.Scroll(LevelMapCamera.Instance.gameObject, -0.1f);
            play.Do("wait 1");
            Assert.True(CameraY < dragged);
            Assert.Equal(0f, LevelMapCamera.Instance.cameraTransform.position.x);
        }
    }

    // Held past the start, the map stops a little beyond it; let go, it springs back to the start.
    [Fact]
    public void DraggingPastTheMapsEndSpringsBackOnRelease()
    {
        using (Play play = new Play())
        {
            play.Do("tap mainScreenView/Play");
            LevelMapCamera map = LevelMapCamera.Instance;
            // The second drag goes far past the map's start.
            Drag(map.gameObject, -100f);
            Drag(map.gameObject, -5000f);
            play.Do("wait 1");
            // While still held, the camera rests springOffset short of paddingBottom. Both are
            // shares of the map's length, converted by MapY and compared to 4 decimals.
            Assert.Equal(MapY(map.paddingBottom - map.springOffset), CameraY, 4);
            UICamera.Press(map.gameObject, false);
            play.Do("wait 2");
            // After the release and two seconds, the camera is back at paddingBottom.
            Assert.Equal(MapY(map.paddingBottom), CameraY, 4);
        }
    }

    [Fact]
    public void LevelStartPopupStepsThroughTheCharactersAndCloses()
    {
        using (Play play = new Play())
        {
            play.Do("tap mainScreenView/Play");
            play.Do("tap " + Map + 1);
            // Previous on the first character keeps the play button, so browsing does not go
            // before the first character.
            play.Do("tap " + StartPopup + "Previous");
            Assert.Contains("buttonLabel: btn_play", play.Do("show"));
            // Next shows a character that is still locked: the level-unlock bonus line replaces
            // the play button.
            play.Do("tap " + StartPopup + "Next");
            string next = play.Do("show");
            Assert.Contains("bonusLabel: lbl_playerselected_level_unlock", next);
            Assert.DoesNotContain("buttonLabel: btn_play", next);
            // The selected character stays Characte_1, so browsing the popup changes the display
            // but not the selection.
            Assert.Equal("Characte_1", PlayersController.Instance.CurrentCharacter.characterData.workName);
            play.Do("tap " + StartPopup + "Previous");
            Assert.Contains("buttonLabel: btn_play", play.Do("show"));
            play.Do("tap " + StartPopup + "Close");
            // Close leaves the map as the current view, and the node still opens the popup again
            // afterwards.
            Assert.Equal("view: levelsView", play.Do("show").Split('\n')[0]);
            Assert.DoesNotContain("popup:", play.Do("show"));
            play.Do("tap " + Map + 1);
            Assert.Contains("popup: levelStartPopup(Clone)", play.Do("show"));
        }
    }

    [Fact]
    public void AScreenShownWithASubviewOpensOnThatSubview()
    {
        using (Play play = new Play())
        {
            Screens screens = NewScreens();
            // The enum value reaches GetSubView, which returns second. After a second, second is
            // both current and active.
            MainViewManager.Instance.ShowView(screens.gameObject, Subview.Second);
            play.Do("wait 1");
            Assert.Same(screens.second, screens.currentView);
            Assert.True(screens.second.activeSelf);
        }
    }

    // Left while one of its screens fades in, a screen still changes its screens when shown again.
    [Fact]
    public void AScreenLeftMidFadeChangesScreensWhenShownAgain()
    {
        using (Play play = new Play())
        {
            Screens screens = NewScreens();
            MainViewManager views = MainViewManager.Instance;
            // Opens the new screen on its default view.
            views.ShowView(screens.gameObject, false);
            play.Do("wait 1");
            // second starts fading in and is left at once: the main screen is shown and then this
            // screen again, with no time passing between the calls.
            screens.ShowView(screens.second, true);
            views.ShowView(views.mainScreenView, false);
            views.ShowView(screens.gameObject, false);
            play.Do("wait 1");
            // Shown again, the screen is back on its default view.
            Assert.Same(screens.defaultView, screens.currentView);
            // The switch to second must still complete after the interrupted fade.
            screens.ShowView(screens.second, true);
            play.Do("wait 1");
            Assert.Same(screens.second, screens.currentView);
        }
    }

    [Fact]
    public void SettingsTogglesAreSavedAndSwitchTheSound()
    {
        using (Play play = new Play())
        {
            play.Do("tap mainScreenView/Settings");
            Assert.StartsWith("view: settingsView", play.Do("show"));
            Assert.True(MusicController.Instance.music.isPlaying);
            // Each handler turns one setting off, starting from all on; the music stops at once.
            play.Do("call SettingsView.OnMusicEvent");
            play.Do("call SettingsView.OnEffectEvent");
            play.Do("call SettingsView.OnNotificationsEvent");
            Assert.False(MusicController.Instance.music.isPlaying);
            // With effects off, the button sound does not start.
            MusicController.Instance.ButtonSoundPlay();
            Assert.False(MusicController.Instance.buttonSound.isPlaying);
            // The values below are read after the restart, so they come from what was saved.
            play.Start();
            Assert.False(SoundExtensions.IsMusicOn);
            Assert.False(SoundExtensions.IsEffectsOn);
            Assert.False(LocalNotificationsManager.Instance.IsAllowed);
            Assert.False(MusicController.Instance.music.isPlaying);
            play.Do("tap mainScreenView/Settings");
            SettingsView settings = MainViewManager.Instance.settingsView.GetComponent<SettingsView>();
            // All three check objects are active while the settings are off.
            Assert.True(settings.checkMusic.activeSelf && settings.checkEffects.activeSelf && settings.checkNotifications.activeSelf);
            play.Do("call SettingsView.OnMusicEvent");
            play.Do("call SettingsView.OnEffectEvent");
            Assert.True(MusicController.Instance.music.isPlaying);
            // ButtonSoundPlay(false) plays the locked-button sound instead of the normal one.
            MusicController.Instance.ButtonSoundPlay(false);
            Assert.True(MusicController.Instance.lockedButtonSound.isPlaying);
            Assert.False(MusicController.Instance.buttonSound.isPlaying);
        }
    }

    // Without the player's history every node opens, locked or not.
    [Fact]
    public void UsePlayerHistoryToggleLetsLockedNodesOpen()
    {
        using (Play play = new Play())
        {
            play.Do("tap mainScreenView/Settings");
            // The toggle turns off the use of stored level states, after which the locked node 2
            // opens its popup.
            play.Do("tap settingsView/toggle");
            Assert.False(LevelStateManager.Instance.CanUseStates());
            play.Do("call SettingsView.OnCloseSettingsEvent");
            play.Do("tap mainScreenView/Play");
            play.Do("tap " + Map + 2);
            Assert.Contains("popup: levelStartPopup(Clone)", play.Do("show"));
        }
    }

    [Fact]
    public void SettingsClosesBackToTheViewItWasOpenedFrom()
    {
        using (Play play = new Play())
        {
            play.Do("tap mainScreenView/Play");
            // Settings opened from the map returns to the map, not to the main screen.
            play.Do("tap levelsView/LevelMapUI/Settings");
            Assert.StartsWith("view: settingsView", play.Do("show"));
            play.Do("call SettingsView.OnCloseSettingsEvent");
            Assert.StartsWith("view: levelsView", play.Do("show"));
            play.Do("tap levelsView/LevelMapUI/Back");
            play.Do("tap mainScreenView/Settings");
            play.Do("call SettingsView.OnLoadDataEvent");
            // After OnLoadDataEvent, LevelManager holds 12 levels.
            Assert.Equal(12, LevelManager.Instance.levels.Count);
            play.Do("call SettingsView.OnInfoViewEvent");
            Assert.StartsWith("view: aboutView", play.Do("show"));
        }
    }

    [Fact]
    public void ClearHistoryAndDeveloperButtonsResetTheProgress()
    {
        using (Play play = Progress(5))
        {
            play.Do("tap mainScreenView/Settings");
            // Energy is emptied first, so the renew handler can be seen refilling it to the
            // maximum.
            EnergySystem.Instance.currentEnergy = 0;
            play.Do("call SettingsView.OnRenewEnergy");
            Assert.Equal(EnergySystem.GetMaxEnergy(), EnergySystem.Instance.currentEnergy);
            play.Do("call SettingsView.OnRemoveAdsDev");
            Assert.True(UnityAdsController.Instance.IsAdsRemoved);
            // Rate-us at level 8 writes the IAPAlertShown key, and the popup it opens is closed.
            RateUsAlertManager.Instance.CheckRateUs(8);
            PopupStack.Instance.CloseAllPopup();
            Assert.True(PlayerPrefs.HasKey("IAPAlertShown"));
            // Clearing the history resets ad removal, level states (only level 1 open) and that
            // key, and re-arms rate-us, so level 8 offers it again.
            play.Do("call SettingsView.OnClearHistoryEvent");
            Assert.False(UnityAdsController.Instance.IsAdsRemoved);
            Assert.Equal(NodeState.OPEN, LevelStateManager.Instance.GetLevelState(1));
            Assert.Equal(NodeState.LOCKED, LevelStateManager.Instance.GetLevelState(2));
            Assert.Equal(1, LevelStateManager.Instance.GetLastOpened());
            Assert.False(PlayerPrefs.HasKey("IAPAlertShown"));
            RateUsAlertManager.Instance.CheckRateUs(8);
            Assert.True(PopupStack.Instance.IsPopupOpen<RateUsPopup>());
        }
    }

    [Fact]
    public void RemoveAdsOnTheMainScreenSaysWhenAdsAreGone()
    {
        using (Play play = new Play())
        {
            // Ads are marked removed before the tap, so the popup reports that they are already
            // gone.
            UnityAdsController.Instance.IsAdsRemoved = true;
            play.Do("tap mainScreenView/RemoveAds");
            Assert.Contains("lblText: msg_AdsWasRemoved", play.Do("show"));
        }
    }

    [Fact]
    public void AboutViewScrollsTheCreditsWithTheVersion()
    {
        using (Play play = new Play())
        {
            play.Do("tap mainScreenView/Settings");
            play.Do("call SettingsView.OnInfoViewEvent");
            string screen = play.Do("show");
            Assert.Contains("nameNameLabel: Programming", screen);
            Assert.Contains("empoloymentLabel: Design", screen);
            Assert.Contains("nameLastNameLabel: Version " + Version.BundleVersion, screen);
            // Distinct counts each game object once, even when it carries several CreditItem
            // components; three objects hold credits.
            Assert.Equal(3, MainViewManager.Instance.aboutView.GetComponentsInChildren<CreditItem>().Select(c => c.gameObject).Distinct().Count());
            Transform list = MainViewManager.Instance.aboutView.GetComponent<AboutView>().scrollView.transform;
            // The credits list moves up over half a second, with no input.
            float before = list.localPosition.y;
            play.Do("wait 0.5");
            Assert.True(list.localPosition.y > before);
        }
    }

    [Fact]
    public void InfoViewClosesBackAndRefreshesTheNotices()
    {
        using (Play play = new Play())
        {
            // The key is already set on a fresh start; the refresh handler removes it.
            Assert.True(PlayerPrefs.HasKey("IAPAlertShown"));
            play.Do("tap mainScreenView/Info");
            Assert.StartsWith("view: infoView", play.Do("show"));
            play.Do("call InfoView.OnRefreshPrefsEvent");
            Assert.False(PlayerPrefs.HasKey("IAPAlertShown"));
            play.Do("call InfoView.OnCloseInfoEvent");
            Assert.StartsWith("view: mainScreenView", play.Do("show"));
        }
    }

    [Fact]
    public void DeveloperViewShowsTheBuildAndCollectsTheLog()
    {
        using (Play play = new Play())
        {
            play.Do("call MainViewManager.OnDeveloperViewEvent");
            // Build and FPS lines appear only after the activate handler has run.
            Assert.DoesNotContain("Build:", play.Do("show"));
            play.Do("call DeveloperController.OnActivateShowBuildAndFPS");
            string screen = play.Do("show");
            Assert.Contains("Build: Build: 1892", screen);
            Assert.Contains(" FPS", screen);
            // With log collection on, loading level 2 from the developer view switches to gameView
            // and logs a progression start that logsView then prints.
            play.Do("call DeveloperController.OnShowLog");
            play.Do("type developerView/LevelNumber 2");
            play.Do("tap developerView/LoadLevel");
            Assert.Same(MainViewManager.Instance.gameView, MainViewManager.Instance.currentView);
            play.Do("call MainViewManager.OnLogsViewEvent");
            string log = play.Do("show");
            Assert.StartsWith("view: logsView", log);
            Assert.Contains("GameAnalytics: Progression Start 002", log);
            play.Do("call MainViewManager.OnDeveloperViewEvent");
            // After OnHideLog, new messages are no longer added to LogView.logs.
            play.Do("call DeveloperController.OnHideLog");
            Debug.Log("after hiding");
            Assert.DoesNotContain("after hiding", LogView.logs);
        }
    }

    // A level number the game doesn't have, or no number at all, loads nothing.
    [Theory]
    [InlineData("99")]
    [InlineData("two")]
    public void DeveloperLoadLevelIgnoresWhatIsNoLevel(string typed)
    {
        using (Play play = new Play())
        {
            play.Do("call MainViewManager.OnDeveloperViewEvent");
            // Both a number outside the game's levels and a word that is not a number leave the
            // developer view as the current view.
            play.Do("type developerView/LevelNumber " + typed);
            play.Do("call DeveloperController.LoadDevLevel LevelNumber");
            Assert.StartsWith("view: developerView", play.Do("show"));
        }
    }

    [Fact]
    public void DeveloperCompletesAllLevels()
    {
        using (Play play = new Play())
        {
            play.Do("call MainViewManager.OnDeveloperViewEvent");
            // Marks all 12 levels passed, gives level 12 10000 points and sets every character and
            // ship as bought (flag 1).
            play.Do("call DeveloperController.OnClickButoon");
            Assert.All(Enumerable.Range(1, 12), level => Assert.True(LevelStateManager.Instance.IsLevelPassed(level)));
            Assert.Equal(10000, LevelStateManager.Instance.GetLevelPoints(12));
            Assert.All(PlayersController.Instance.playerCharacterList, character => Assert.Equal(1, character.isBouth));
            Assert.All(ShipsController.Instance.shipList, ship => Assert.Equal(1, ship.isBought));
        }
    }

    // The back key leaves each screen for the one before it.
    [Theory]
    [InlineData("tap mainScreenView/Play", "view: mainScreenView")]
    [InlineData("tap mainScreenView/Settings", "view: mainScreenView")]
    [InlineData("tap mainScreenView/Info", "view: mainScreenView")]
    [InlineData("tap mainScreenView/Play|tap " + Map + "1", "view: levelsView")]
    [InlineData("tap mainScreenView/Play|tap levelsView/LevelMapUI/Settings", "view: levelsView")]
    public void BackKeyReturnsToThePreviousScreen(string route, string back)
    {
        using (Play play = new Play())
        {
            // A route is a series of Play steps separated by '|'.
            foreach (string step in route.Split('|'))
            {
                play.Do(step);
            }
            // From the level start popup or the map's settings, escape returns to the map; each
            // row also requires that no popup is left open.
            play.Do("key escape");
            Assert.Equal(back, play.Do("show").Split('\n')[0]);
            Assert.False(PopupStack.popupsOpen);
        }
    }

    [Fact]
    public void BackKeyOnTheMainScreenAsksToExit()
    {
        using (Play play = new Play())
        {
            // Escape on the main screen opens the exit popup rather than leaving.
            play.Do("key escape");
            Assert.Contains("popup: exitGameObjectPopup(Clone)", play.Do("show"));
            // A second escape keeps exactly one exit popup open.
            play.Do("key escape");
            Assert.Equal(1, Popups<ExitGamePopup>());
            play.Do("tap exitGameObjectPopup(Clone)/Continue");
            Assert.DoesNotContain("popup:", play.Do("show"));
            // Continue closes the popup without requesting a quit; only Exit sets quitRequested.
            Assert.False(EngineHost.quitRequested);
            play.Do("key escape");
            play.Do("tap exitGameObjectPopup(Clone)/Exit");
            Assert.True(EngineHost.quitRequested);
        }
    }

    [Fact]
    public void BackKeyPausesALevelAndContinuesIt()
    {
        using (Play play = Progress(2))
        {
            play.Do("tap mainScreenView/Play");
            play.Do("tap " + Map + 3);
            play.Do("call LevelStartPopup.OnClickButton");
            int waited = 0;
            // Waits a second at a time, up to 30, until no popup is open and gameView is current;
            // the loop stops early once the level is running.
            for (; waited < 30 && (PopupStack.popupsOpen || MainViewManager.Instance.currentView != MainViewManager.Instance.gameView); waited++)
            {
                play.Do("wait 1");
            }
            play.Do("key escape");
            // The first escape opens the pause popup and the second closes it, leaving the game
            // view current.
            Assert.True(PopupStack.Instance.IsPopupOpen<PauseLevelPopup>());
            play.Do("key escape");
            Assert.False(PopupStack.Instance.IsPopupOpen<PauseLevelPopup>());
            Assert.Same(MainViewManager.Instance.gameView, MainViewManager.Instance.currentView);
        }
    }

    [Fact]
    public void MessagesStackAndCloseFromTheTop()
    {
        using (Play play = new Play())
        {
            play.Do("call PopupStack.ShowMessage first");
            play.Do("call PopupStack.ShowMessage second");
            string screen = play.Do("show");
            // Popups print from the bottom up, so first comes before second, and second is
            // CurrentPopup.
            Assert.True(screen.IndexOf("lblText: first") < screen.IndexOf("lblText: second"));
            Assert.Equal(2, PopupStack.PopupsOpenCount());
            Assert.Equal("second", PopupStack.CurrentPopup.GetComponent<ConfirmPopup>().text);
            // Each Ok closes the top message only.
            play.Do("tap PopupStack/confirmPopupPrefab(Clone)/Ok");
            screen = play.Do("show");
            Assert.Contains("lblText: first", screen);
            Assert.DoesNotContain("lblText: second", screen);
            play.Do("tap PopupStack/confirmPopupPrefab(Clone)/Ok");
            Assert.DoesNotContain("popup:", play.Do("show"));
            // ClosePopup on an empty stack leaves CurrentPopup null.
            PopupStack.Instance.ClosePopup();
            Assert.Null(PopupStack.CurrentPopup);
        }
    }

    // OK closes its own message before its choice runs, so a popup the choice opens stays open.
    [Fact]
    public void OkClosesItsMessageBeforeTheChoiceOpensAnother()
    {
        using (Play play = new Play())
        {
            PopupStack.Instance.ShowMessage("first");
            // The choice opens a second message from inside Ok's handling.
            PopupStack.CurrentPopup.GetComponent<ConfirmPopup>().onChoice1 = () => PopupStack.Instance.ShowMessage("second");
            play.Do("tap PopupStack/confirmPopupPrefab(Clone)/Ok");
            // One popup is left, and it is the second: the first was closed before the choice ran.
            Assert.Equal(1, PopupStack.PopupsOpenCount());
            Assert.Equal("second", PopupStack.CurrentPopup.GetComponent<ConfirmPopup>().text);
        }
    }

    [Fact]
    public void ATimedMessageWithOnlyACancelClosesWhenItsTimeIsUp()
    {
        using (Play play = new Play())
        {
            PopupStack.Instance.ShowMessage("timed");
            ConfirmPopup popup = PopupStack.CurrentPopup.GetComponent<ConfirmPopup>();
            int cancelled = 0;
            popup.onCancel = () => cancelled++;
            // The popup is given a timer label, and its lifetime of 2 seconds runs out within the
            // 3-second wait.
            popup.timer = NGUITools.AddChild(popup.gameObject).AddComponent<UILabel>();
            popup.Lifetime = 2f;
            play.Do("wait 3");
            // onCancel runs exactly once when the time is up, and the popup closes.
            Assert.Equal(1, cancelled);
            Assert.False(PopupStack.popupsOpen);
        }
    }

    [Fact]
    public void PopupStackPutsEachNewPopupAboveAndClosesOneByType()
    {
        using (Play play = new Play())
        {
            PopupStack.Instance.ShowMessage("below");
            RateUsAlertManager.Instance.CheckRateUs(8);
            PopupStack.Instance.ShowMessage("above");
            // Depths are taken in child order, from the bottom message, the rate-us popup and the
            // top message.
            int[] depths = PopupStack.Instance.GetComponentsInChildren<Popup>().Select(p => p.GetComponent<UIPanel>().depth).Distinct().ToArray();
            // Sorted order equals child order, so each new popup sits above the one before it, and
            // all of them sit above the main view's panel.
            Assert.Equal(depths.OrderBy(d => d), depths);
            Assert.True(depths[0] > MainViewManager.Instance.GetComponent<UIPanel>().depth);
            // Closing by type removes the middle popup and leaves "above" on top.
            PopupStack.Instance.ClosePopup<RateUsPopup>();
            play.Do("wait 1");
            Assert.False(PopupStack.Instance.IsPopupOpen<RateUsPopup>());
            Assert.Equal("above", PopupStack.CurrentPopup.GetComponent<ConfirmPopup>().text);
            PopupStack.Instance.CloseAllPopup();
            play.Do("wait 1");
            // After CloseAllPopup and a wait, no Popup component is left in the scene.
            Assert.Equal(0, Popups<Popup>());
        }
    }

    [Fact]
    public void BlockerShowsOnceAndHides()
    {
        using (Play play = new Play())
        {
            play.Do("call PopupStack.ShowBlocker");
            // A second ShowBlocker adds no second blocker.
            play.Do("call PopupStack.ShowBlocker");
            Assert.Equal(1, Popups<BlockerPopup>());
            play.Do("call PopupStack.HideBlocker");
            Assert.Equal(0, Popups<BlockerPopup>());
            // Hiding again and CloseRequestBlocker(null) with nothing shown leave no popup open.
            PopupStack.Instance.HideBlocker();
            PopupStack.Instance.CloseRequestBlocker(null);
            Assert.False(PopupStack.popupsOpen);
        }
    }

    // Offered first at showRateUsAfterLevel (8), then after every amountAfterLastRateUs (10) more
    // levels, until the player agrees to rate.
    [Fact]
    public void RateUsIsOfferedAfterTheLevelsItsSettingsName()
    {
        using (Play play = new Play())
        {
            RateUsAlertManager rateUs = RateUsAlertManager.Instance;
            rateUs.CheckRateUs(7);
            Assert.False(PopupStack.popupsOpen);
            rateUs.CheckRateUs(8);
            Assert.Contains("popup: rateUsPopupPrefab(Clone)", play.Do("show"));
            // Later closes the offer without agreeing, so offers continue.
            play.Do("tap PopupStack/rateUsPopupPrefab(Clone)/Later");
            Assert.False(PopupStack.popupsOpen);
            // Levels 9 to 17 are fewer than 10 after 8, so none offers.
            for (int level = 9; level <= 17; level++)
            {
                rateUs.CheckRateUs(level);
            }
            // The restart checks that the count since Later is kept: 18 = 8 + 10 is the next
            // offer.
            play.Start();
            Assert.False(PopupStack.popupsOpen);
            RateUsAlertManager.Instance.CheckRateUs(18);
            // Ok opens the store address once, and levels 19 to 40 never offer again.
            play.Do("tap PopupStack/rateUsPopupPrefab(Clone)/Ok");
            Assert.Equal(new[] { RateUsAlertManager.Instance.storeUrl }, EngineHost.openedURLs);
            for (int level = 19; level <= 40; level++)
            {
                RateUsAlertManager.Instance.CheckRateUs(level);
            }
            Assert.False(PopupStack.popupsOpen);
        }
    }

    [Fact]
    public void InAppPurchaseNoticeShowsOnce()
    {
        using (Play play = new Play())
        {
            // The notice is shown during start with tag IAPAlert, a title and one positive button;
            // the other two button slots are null.
            NativeDialog.Dialog notice = NativeDialog.Shown.Last(d => d.tag == "IAPAlert");
            Assert.Equal("iap_alert_title", notice.title);
            Assert.Equal(new[] { "iap_alert_positive_button", null, null }, notice.buttons);
            // The restart adds no further IAPAlert dialog.
            int shown = NativeDialog.Shown.Count(d => d.tag == "IAPAlert");
            play.Start();
            Assert.Equal(shown, NativeDialog.Shown.Count(d => d.tag == "IAPAlert"));
        }
    }

    [Fact]
    public void LocalizationShowSetsEnglishWhenLoaded()
    {
        using (Play play = new Play())
        {
            // German is set first, so a switch made by LocalizationShow can be seen.
            Localization.language = "German";
            // The object is active, so the component's Awake runs during AddComponent.
            new GameObject("localization").AddComponent<LocalizationShow>();
            string language = Localization.language;
            // English is restored before the assert, so a failing assert still leaves English set
            // for later tests.
            Localization.language = "English";
            Assert.Equal("English", language);
        }
    }

    [Fact]
    public void HudIsEnabledWithoutAnEnergySystem()
    {
        using (Play play = new Play())
        {
            PlayLevel1(play);
            int errors = 0;
            // Counts exceptions logged from here on.
            Application.logMessageReceived += (message, stack, type) => errors += type == LogType.Exception ? 1 : 0;
            // Destroy takes effect at the end of the frame, so the wait lets the energy system be
            // gone before the HUD is toggled.
            Object.Destroy(EnergySystem.Instance);
            play.Do("wait 0.1");
            // Disabling and re-enabling runs the HUD's disable and enable code with no energy
            // system present.
            HUD.Instance.enabled = false;
            HUD.Instance.enabled = true;
            Assert.Equal(0, errors);
        }
    }

    // A move to the next section puts the root marker at the ship, wherever the last run left it.
    [Fact]
    public void TheNextSectionPutsTheRootMarkerAtTheShip()
    {
        using (Play play = new Play())
        {
            PlayLevel1(play);
            PlanetEnvironment planet = PlanetEnvironment.Instance;
            // The ship root is moved away, so the marker's old place differs from the ship's
            // position.
            planet.shipRoot.transform.localPosition += new Vector3(0f, 1f, 5f);
            Transform section = planet.shipObject.transform.parent;
            // Calls PlayNextAnimation up to three times until the ship's parent changes, which
            // marks a new section.
            for (int i = 0; i < 3 && planet.shipObject.transform.parent == section; i++)
            {
                planet.PlayNextAnimation();
            }
            play.Do("wait 0.1");
            Assert.NotSame(section, planet.shipObject.transform.parent);
            // The root marker must end at the ship's world position, not where it was before the
            // move.
            Assert.Equal(planet.shipObject.transform.position, planet.rootMarker.position);
        }
    }
}
