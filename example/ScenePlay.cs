/*
 * The level's part of the scene: the game view's controller, board (with the tap controller that
 * jumps to the tile a press on the player is released over), HUD, tutorial, ship progress, landing
 * ship and text pop-ups; the tile prefab; one prefab per board object name (ObjectManager);
 * the player prefab (GameController.playerPrefab, which the economy's part copies into each
 * character's game player); the popups of a level (start goals, hint, save-me, blocked, pause and
 * quit); the result views' stars, rewards and characters; the achievements (platform id, counter,
 * amount) the achievements manager reports; the ship that flies over a planet and the planets
 * Resources "Planets/Planet_1..3". Clips are blank, with the events the scripts wait for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class MainScene
{
    /// <summary>
    /// BoardObjects builds one prefab per name, in this order. Names starting with Bomb, Filler or
    /// Alien share one class each. The rest of such a name picks the type or the alien number.
    /// </summary>
    static readonly string[] boardObjects =
    {
        "Crystal", "VoidObject", "BombVertical", "BombHorizontal", "BombCross", "BombRadial", "BombDiagonal",
        "FillerVertical", "FillerHorizontal", "Alien_1", "Alien_2",
        "Alien_3", "Alien_4", "Alien_5", "Tiler", "Cleaner", "Portal", "Shifter", "Ghost", "Eater", "Painter",
        "Swaper", "Joker", "Energetic", "Megajump", "ForceField", "Ball",
    };

    static partial void SetupPlay()
    {
        // "Class.field" keys are checked before bare field names. So goalPrefab carries a
        // different component under HUD, StartGoalsPopup or SaveMePopup. Popup comes first in
        // these entries because Fill adds a UIPanel only when the first type is a Popup or
        // BaseView.
        parts["HUD.quitLevelPrefab"] = new[] { typeof(Popup), typeof(PauseLevelPopup) };
        parts["PauseLevelPopup.endLevelPopup"] = new[] { typeof(Popup), typeof(QuitLevelPopup) };
        parts["GameController.saveMePopupPrefab"] = new[] { typeof(Popup), typeof(SaveMePopup) };
        parts["GameController.blockedPopupPrefab"] = new[] { typeof(Popup), typeof(BlockedPopup) };
        parts["HUD.goalPrefab"] = new[] { typeof(GoalWithoutCheckVisualize) };
        parts["LevelFailedView.goalPrefab"] = new[] { typeof(GoalWithoutCheckVisualize) };
        parts["StartGoalsPopup.goalPrefab"] = new[] { typeof(StartGoal) };
        parts["SaveMePopup.goalPrefab"] = new[] { typeof(GoalVisualize) };
        for (int i = 1; i <= 3; i++)
        {
            // The name is declared inside the loop body so each resource factory captures its own
            // planet name. Registered paths are "Planets/Planet_1" to "Planets/Planet_3".
            string name = "Planet_" + i;
            EngineHost.RegisterResource("Planets/" + name, () => Planet(name));
        }
        built.Add(staging =>
        {
            MainViewManager views = Part<MainViewManager>(staging);
            GameObject game = views.gameView;
            // The controller and HUD open their popups beside the views, as the level start popup.
            GameController controller = game.AddComponent<GameController>();
            // Fields set before the fill of the game view are not empty, so Blank keeps them. Only
            // what remains empty gets blank placeholders.
            controller.playerPrefab = PlayerPrefab();
            Board board = Make("Board", game, typeof(Board), typeof(TapController)).GetComponent<Board>();
            HUD hud = game.AddComponent<HUD>();
            Make("TutorialController", game, typeof(TutorialController));
            Make("ShipProgressController", game, typeof(ShipProgressController));
            Make("SpaceShip", game, typeof(SpaceShip));
            AnimatedText text = Make("AnimatedText", game, typeof(AnimatedText)).GetComponent<AnimatedText>();
            // The pop-up's clip sends FinishAnim at 0.75 s. The handler points back to the
            // AnimatedText that queues the texts.
            GameObject popup = Make("animatorText", text.gameObject, typeof(Animator), typeof(TextAnimatorHandler));
            popup.GetComponent<Animator>().AddClip(Clip("Text pop-up", 1f, "FinishAnim"));
            popup.GetComponent<TextAnimatorHandler>().queueAnimationScript = text;
            text.animatorText = popup.GetComponent<Animator>();
            controller.timeAnimator = Make("timeAnimator", controller.gameObject, typeof(Animator)).GetComponent<Animator>();
            controller.timeAnimator.AddClip(Clip("TimeShow", 1f));
            controller.energyLabel = Animated(Make("energyLabel", controller.gameObject, typeof(UILabel))).GetComponent<UILabel>();
            // The controller and the HUD share one energy label.
            hud.energyLabel = controller.energyLabel;
            controller.energyLabelAnimation = Animated(Make("energyLabelAnimation", controller.gameObject)).GetComponent<Animation>();
            controller.bozonCopyAnimation = Animated(Make("bozonCopyAnimation", controller.gameObject)).GetComponent<Animation>();
            // This makes three particle systems, all named "finalCrystalGlow".
            controller.finalCrystalGlow = Particles("finalCrystalGlow", controller.gameObject, 3);
            // Depth 4 lets Blank create nested components four levels below the game view.
            // tilePrefab is among the results: "tilePrefab" minus "Prefab" gives "Tile", and it is
            // listed as a prefab, so it is built outside the scene.
            Fill(game, 4);

            Tile tile = board.tilePrefab.GetComponent<Tile>();
            foreach (GameObject particle in new[] { tile.glowParticle, tile.crystalDestroyParticle, tile.crystalDestroyFireParticle, tile.fireBallParticle })
            {
                // Each of the tile's four particle objects gets a ParticleSystem component.
                particle.AddComponent<ParticleSystem>();
            }
            tile.scoreObject.scoreAnimation.clip = Clip("ScoreAnim", 0.5f);
            // The clip is both the default clip and a named entry, so playing it with or without
            // the name "ScoreAnim" finds it.
            tile.scoreObject.scoreAnimation.AddClip(tile.scoreObject.scoreAnimation.clip, "ScoreAnim");
            // These are the eight (±1, ±2) and (±2, ±1) offsets. Each gets an arrow sprite named
            // like "Arrow(1;2)" under tile.Arrows, added to arrowsList in this order.
            foreach (int[] move in new[] { new[] { 1, 2 }, new[] { 2, 1 }, new[] { 2, -1 }, new[] { 1, -2 }, new[] { -1, -2 }, new[] { -2, -1 }, new[] { -2, 1 }, new[] { -1, 2 } })
            {
                tile.arrowsList.Add(Make(string.Format("Arrow({0};{1})", move[0], move[1]), tile.Arrows, typeof(UISprite)).GetComponent<UISprite>());
            }
            GoalPictures(hud, "burn", "moves", "points");
            GoalPictures(controller.startGoalPopup.GetComponent<StartGoalsPopup>(), "burn", "moves", "points");
            // The save-me popup takes all five goal pictures, including time and blocked. The
            // others take only the first three.
            GoalPictures(controller.saveMePopupPrefab.GetComponent<SaveMePopup>(), "burn", "moves", "points", "time", "blocked");
            // ObjectManager receives the 27 board object prefabs followed by the tutorial hand.
            Part<ObjectManager>(staging).prefabs = BoardObjects(board.tilePrefab);

            GameObject ship = views.shipPrefab;
            ShipRoot root = ship.GetComponent<ShipRoot>();
            // The ship prefab carries ShipRoot and an Animator from the parts table. It lists a
            // single ship, Ship_1.
            root.ships.Add(new ShipRoot.Ship { workName = "Ship_1", shipRef = Make("Ship_1", ship) });
            Make("RootMarker", Make("Pos_root", ship));
            Make("Camera_Planet", ship, typeof(Camera));
            Make("Skybox", ship, typeof(SkyboxCamera));
            Animator animator = ship.GetComponent<Animator>();
            for (int i = 1; i <= 3; i++)
            {
                // Each run clip sends UnlockBoard at 1.5 s, which is 0.75 of its 2 s length. The
                // planet sections name these clips.
                animator.AddClip(Clip("Ship_Run_" + i, 2f, "UnlockBoard"));
            }
            // Flying in sends OnLanded and flying out sends OnFlyAway, both at 1.5 s.
            animator.AddClip(Clip("Ship_Fly_In", 2f, "OnLanded"));
            animator.AddClip(Clip("Ship_fly_Out", 2f, "OnFlyAway"));
            AnimationClip idle = Clip("Idle_Layer.Idle", 1f);
            // The idle clip loops and sends no events.
            idle.wrapMode = WrapMode.Loop;
            animator.AddClip(idle);

            LevelCompletedView completed = views.levelCompleteView.GetComponent<LevelCompletedView>();
            foreach (GameObject star in new[] { completed.star1, completed.star2, completed.star3, completed.newRecord, completed.Reward })
            {
                // Each star, record and reward object gets an Animation component with a 0.5 s
                // clip named after the object, not playing by itself.
                Animated(star);
            }
            completed.Reward.AddComponent<TweenAlpha>();
            completed.addRewardScoreTick.gameObject.AddComponent<UILabel>();
            AllLevelsCompletedView all = views.allLevelsCompletedView.GetComponent<AllLevelsCompletedView>();
            for (int i = 1; i <= 6; i++)
            {
                // Both result views get six objects, "Characte_1" to "Characte_6". This is the
                // same spelling the character resources and game players use.
                completed.characterList.Add(Make("Characte_" + i, views.levelCompleteView));
                all.characterList.Add(Make("Characte_" + i, views.allLevelsCompletedView));
            }
            GoalPictures(views.levelFailedView.GetComponent<LevelFailedView>(), "burn", "moves", "points");
            List<AchievementsManager.Achievement> achievements = Part<AchievementsManager>(staging).achievements;
            // lines_100 counts BurnNumber up to 100. combo leaves its amount at the type's
            // default.
            achievements.Add(new AchievementsManager.Achievement { id = "lines_100", parameter = AchievementParameters.BurnNumber, amount = 100 });
            achievements.Add(new AchievementsManager.Achievement { id = "combo", parameter = AchievementParameters.AP_MULTI_LINE_COMBO });
        });
    }

    /// <summary>
    /// A blank clip that sends these events (named as the receiving methods) at three quarters of
    /// its length (the ship moves on to its next clip just before one ends).
    /// </summary>
    static AnimationClip Clip(string name, float length, params string[] events)
    {
        AnimationClip clip = new AnimationClip { name = name, length = length };
        foreach (string e in events)
        {
            // Every event of a clip fires at the same moment: a 2 s clip fires all of its events
            // at 1.5 s.
            clip.AddEvent(new AnimationEvent { functionName = e, time = length * 0.75f });
        }
        return clip;
    }

    static GameObject Animated(GameObject obj)
    {
        Animation animation = obj.AddComponent<Animation>();
        // The clip does not start by itself, so it plays only when a script plays it.
        animation.playAutomatically = false;
        animation.clip = Clip(obj.name, 0.5f);
        return obj;
    }

    static List<ParticleSystem> Particles(string name, GameObject parent, int count)
    {
        // The list holds count objects in creation order, all with the same name, each with its
        // own ParticleSystem.
        return Enumerable.Range(0, count).Select(i => Make(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>()).ToList();
    }

    /// <summary>
    /// Names the goal pictures of a HUD, popup or view in the order of its fields (burn, moves, points...).
    /// </summary>
    static void GoalPictures(Component owner, params string[] names)
    {
        // The names are matched to these fields by position. With names "burn", "moves" and
        // "points", the burn field gets a sprite named "burn", makeNmoves gets "moves" and nPoints
        // gets "points". The owner must have a public field for every position used.
        string[] fields = { "burn", "makeNmoves", "nPoints", "time", "blocked" };
        for (int i = 0; i < names.Length; i++)
        {
            Sprite sprite = new Sprite();
            sprite.name = names[i];
            owner.GetType().GetField(fields[i]).SetValue(owner, sprite);
        }
    }

    /// <summary>
    /// The level's player: jumps (Move_*), lands from the ship and flies back to it, with a trail.
    /// </summary>
    static GameObject PlayerPrefab()
    {
        // The player is built under a new "prefabs" asset object, so it never enters the scene
        // itself.
        GameObject obj = Make("Player", EngineHost.CreatePrefab("prefabs"), typeof(Player), typeof(PlayerAnimEventControl), typeof(Animator));
        Player player = obj.GetComponent<Player>();
        player.animator = obj.GetComponent<Animator>();
        foreach (string move in new[] { "Move_Up_12", "Move_Up_21", "Move_Down_21", "Move_Down_12" })
        {
            player.animator.AddClip(Clip(move, 0.6f));
        }
        player.animator.AddClip(Clip("Idle", 1f));
        // The landing clip sends OnPlayerLanded at 0.375 s, and the fly-out clip sends
        // OnPlayerFlyedOut at the same point.
        player.animator.AddClip(Clip("Char_Landing", 0.5f, "OnPlayerLanded"));
        player.animator.AddClip(Clip("Char_FlyOut", 0.5f, "OnPlayerFlyedOut"));
        player.trailAnimator = Make("trail", obj, typeof(Animator)).GetComponent<Animator>();
        foreach (string trail in new[] { "L_Up_1", "L_Up_2", "L_Down_1", "L_Down_2" })
        {
            player.trailAnimator.AddClip(Clip(trail, 0.6f));
        }
        player.ray = Make("ray", obj, typeof(UISprite));
        // Calling Unseen before Fill sets infoPopup and powerLabel first, so Blank does not build
        // them inside the player.
        Unseen(player);
        Fill(obj, 2);
        return obj;
    }

    /// <summary>
    /// The object's unused info popup and, unless set, its power label stay outside it (a live
    /// popup would stop the level's timer, a label would show on the board).
    /// </summary>
    static void Unseen(BaseObject item)
    {
        // Each call makes its own "unseen" asset object. Both the info popup and any new power
        // label live on it.
        GameObject assets = EngineHost.CreatePrefab("unseen");
        item.infoPopup = assets;
        // A label that is already set is kept. In BoardObjects, the visible label made afterwards
        // for Tiler, Cleaner and Shifter replaces this one.
        if (item.powerLabel == null)
        {
            item.powerLabel = assets.AddComponent<UILabel>();
        }
    }

    /// <summary>
    /// One prefab per board object name, then the tutorial's hand.
    /// </summary>
    static GameObject[] BoardObjects(GameObject tilePrefab)
    {
        GameObject assets = EngineHost.CreatePrefab("boardObjects");
        List<GameObject> result = new List<GameObject>();
        foreach (string name in boardObjects)
        {
            // The kind picks the class. "BombCross" gives "Bomb", "Alien_3" gives "Alien" and
            // "Portal" stays "Portal". The kind must name a game MonoBehaviour type.
            string kind = name.StartsWith("Bomb") ? "Bomb" : name.StartsWith("Filler") ? "Filler" : name.StartsWith("Alien") ? "Alien" : name;
            GameObject obj = Make(name, assets, gameTypes[kind]);
            BaseObject item = obj.GetComponent<BaseObject>();
            item.view = Make("view", obj);
            Unseen(item);
            item.iconMini = Make("iconMini", obj, typeof(UISprite)).GetComponent<UISprite>();
            // The mini icon's sprite is "icon_" plus the full name, for example "icon_BombCross".
            item.iconMini.spriteName = "icon_" + name;
            if (item is Tiler || item is Cleaner || item is Shifter)
            {
                item.powerLabel = Make("powerLabel", obj, typeof(UILabel)).GetComponent<UILabel>();
            }
            string[] moves = null;
            switch (item)
            {
                case Bomb bomb:
                    // "BombCross".Substring(4) is "Cross", which is parsed as the enum value
                    // CROSS. Fillers do the same after six characters: "FillerVertical" gives
                    // VERTICAL.
                    bomb.type = (Bomb.FillerType)Enum.Parse(typeof(Bomb.FillerType), name.Substring(4).ToUpper());
                    break;
                case Filler filler:
                    filler.type = (Filler.FillerType)Enum.Parse(typeof(Filler.FillerType), name.Substring(6).ToUpper());
                    break;
                case Alien alien:
                    // The character after "Alien_" is read as a single digit: '3' - '0' gives 3.
                    alien.alienNumber = name[6] - '0';
                    break;
                case Tiler tiler:
                    tiler.listOfGlows = Particles("glow", obj, 4);
                    break;
                case Cleaner cleaner:
                    cleaner.tilePrefab = tilePrefab;
                    break;
                case Shifter shifter:
                    foreach (string arrow in new[] { "oneArrow", "twoArrow", "threeArrow" })
                    {
                        // Each of the Shifter's three arrows sits under its view with a 0.5 s Move
                        // clip and a 1 s Idle clip. It is stored into the public field of the same
                        // name.
                        GameObject arrowObj = Make(arrow, item.view, typeof(Animator));
                        arrowObj.GetComponent<Animator>().AddClip(Clip("Move", 0.5f));
                        arrowObj.GetComponent<Animator>().AddClip(Clip("Idle", 1f));
                        typeof(Shifter).GetField(arrow).SetValue(shifter, arrowObj);
                    }
                    break;
                case Ghost ghost:
                    moves = new[] { "Move_Horizontal", "Move_Vertical_Up", "Move_vertical_Down", "Idle" };
                    break;
                case Eater eater:
                    moves = new[] { "Move_Side", "Move_Up", "Move_Down", "Idle" };
                    break;
                case Painter painter:
                    moves = new[] { "Move_Left", "Move_Up", "Move_Down", "Idle" };
                    break;
                case Swaper swaper:
                    moves = new[] { "Swap_Side", "Move_Side", "Swap_Up", "Move_Up", "Swap_Down", "Move_Down", "Idle" };
                    break;
            }
            // Every MovableObject is marked movable. MovableObjects and Megajump are removed when
            // the player enters their tile.
            item.IsMovable = item is MovableObject;
            item.removeOnPlayerEnterTile = item is MovableObject || item is Megajump;
            // Only Ghost, Eater, Painter and Swaper get an Animator. Their Idle clips last 1 s and
            // their moves 1.2 s.
            if (moves != null)
            {
                item.animator = obj.AddComponent<Animator>();
                foreach (string move in moves)
                {
                    item.animator.AddClip(Clip(move, move == "Idle" ? 1f : 1.2f));
                }
            }
            // Fill runs after the explicit setup, so only the fields still empty get placeholders.
            Fill(obj, 2);
            result.Add(obj);
        }
        GameObject hand = Make("Hand", assets, typeof(HandItemControll));
        HandItemControll control = hand.GetComponent<HandItemControll>();
        control.animationHand = Make("animationHand", hand, typeof(Animation)).GetComponent<Animation>();
        foreach (string key in new[] { "IDLE", "TapHold" })
        {
            // The hand has two states, "IDLE" and "TapHold", each with a 1 s clip.
            control.animationsState.Add(new AnimationStateClip { key = key, animationClip = Clip(key, 1f) });
        }
        Fill(hand, 1);
        result.Add(hand);
        return result.ToArray();
    }

    /// <summary>
    /// A planet: three terrain sections in a row ahead of the ship's camera, each with one run clip
    /// of the ship.
    /// </summary>
    static GameObject Planet(string name)
    {
        GameObject prefab = EngineHost.CreatePrefab(name);
        PlanetData data = prefab.AddComponent<PlanetData>();
        data.sections = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject section = Make("Section_" + (i + 1), prefab, typeof(PlanetSection));
            // Sections sit at z = 0, 10 and 20. Each section's end marker is at local z 10, so one
            // section ends where the next begins.
            section.transform.localPosition = new Vector3(0, 0, 10 * i);
            PlanetSection planetSection = section.GetComponent<PlanetSection>();
            planetSection.sectionStart = Make("Section_Start", section).transform;
            planetSection.sectionEnd = Make("Section_End", section).transform;
            planetSection.sectionEnd.localPosition = new Vector3(0, 0, 10);
            // Section i runs the clip "Ship_Run_i", one of the three run clips added to the ship's
            // animator.
            planetSection.animationName1 = "Ship_Run_" + (i + 1);
            data.sections[i] = section;
        }
        // The planet gets an empty gradient array rather than null.
        data.gradients = new Texture2D[0];
        return prefab;
    }
}
