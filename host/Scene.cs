// The game's scene and the prefabs and Resources entries it names, built as the editor would hold them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Audio;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static PlinkoHost.Build;
using UScreen = UnityEngine.Screen;

namespace PlinkoHost
{
    /// <summary>
    /// Builds the whole scene once and keeps the objects and prefabs that Commands, Hits and the
    /// per-area AddToScene methods need.
    /// </summary>
    public static class Scene
    {
        // The scene objects and shared prefabs; other host files (one per game area) fill in more from their own `static void AddToScene()`.
        public static GameObject Canvas, XPBarPrefab, LevelPrefab, ThemePrefab, SimBall, BounceBall;
        /// <summary>
        /// Set during Build; Hits reads the current level and cannon through it.
        /// </summary>
        public static GameManager Game;
        public static FTUEManager Ftue;
        /// <summary>
        /// Hits reads its m_pegs list to find pegs by row and column.
        /// </summary>
        public static PegSpawner Spawner;
        public static AudioClipGroup Clips, PegSounds;

        // Builds the scene: Awake/OnEnable of its objects run when this returns (PlinkoBootstrap's last).
        public static void Build()
        {
            // Everything below runs inside the callback passed to Engine.LoadScene.
            Engine.LoadScene(() =>
            {
                Clips = ScriptableObject.CreateInstance<AudioClipGroup>();
                // Makes one clip per public static field of AudioClips, named after the field.
                // Each clip has 22050 samples at 44100 Hz on one channel, which is half a second.
                Clips.audioClips = typeof(AudioClips).GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Select(f => new AudioClipReference(f.Name, 0) { audioClip = AudioClip.Create(f.Name, 22050, 1, 44100, false) }).ToList();
                PegSounds = ScriptableObject.CreateInstance<AudioClipGroup>();
                // Keeps the same reference objects as Clips, filtered to names starting
                // "PEG_HIT_".
                PegSounds.audioClips = Clips.audioClips.Where(c => c.name.StartsWith("PEG_HIT_")).ToList();
                // Created in the scene, then wired by Audio to the mixer and Clips.
                Audio(Add<AudioManager>(null, "AudioManager"));

                var cam = Child(null, "Main Camera");
                // Tagged "MainCamera" and placed at z = -10, in front of objects at z = 0.
                cam.tag = "MainCamera";
                cam.transform.position = new Vector3(0, 0, -10);
                cam.AddComponent<Camera>();
                var playerCamera = cam.AddComponent<PlayerCamera>();

                Canvas = Panel(null, "Canvas");
                var rt = (RectTransform)Canvas.transform;
                // Sized to the current screen and centred on it. At 1080x1920 its position is
                // (540, 960), so it spans 0..1080 across and 0..1920 up.
                rt.sizeDelta = new Vector2(UScreen.width, UScreen.height);
                rt.position = new Vector3(UScreen.width / 2f, UScreen.height / 2f, 0);
                var canvas = Canvas.AddComponent<Canvas>();

                // SimBall and BounceBall are set before any cannon prefab is built, since
                // CannonPrefab reads both.
                SimBall = BallPrefab("SimulatedBall");
                BounceBall = Engine.Prefab("BounceBall", g => Sprite(g, "BounceBall"));
                // Built before the menus, which store XPBarPrefab in their m_XPBar fields.
                XPBarPrefab = XPBar();
                var gm = Child(null, "GameManager");
                Game = gm.AddComponent<GameManager>();
                var spawner = Child(null, "PegSpawner");
                Spawner = spawner.AddComponent<PegSpawner>();
                // Set takes alternating field names and values. The spawner starts with three peg
                // rows, parented under its "Pegs" child.
                Set(Spawner, "m_pegContainer", Child(spawner, "Pegs").transform, "m_startPegRows", 3);
                Add<ScriptableAccessor>(null, "ScriptableAccessor").m_pegSettings = PegSettings();
                LevelPrefab = Level();
                // The GameManager receives the HUD, home, challenge, pause and level-finished
                // prefabs built inline here. The first three are also registered under Resources
                // by Screen.
                Set(Game, "m_canvas", canvas, "m_levelsRoot", Child(gm, "Levels").transform, "m_playerRoot", Child(gm, "Player").transform,
                    "m_ballCont", Child(gm, "Balls").transform, "m_prefabHUD", GameScreen(), "m_prefabHomeMenu", HomeMenu(),
                    "m_prefabChallenge", ChallengeMenu(), "m_prefabPauseMenu", PauseMenu(), "m_prefabLevelFinished", LevelFinished(),
                    "m_prefabLevel", LevelPrefab, "m_playerCamera", playerCamera, "m_pegSpawner", Spawner);
                // These two are only registered under Resources; their return values are not kept.
                LoadingScreen();
                CustomiseScreen();

                Ftue = Add<FTUEManager>(null, "FTUEManager");
                // Each FTUE popup is a prefab. The endless one has empty text and the no-network
                // one its message. The death-line one leaves its text unwired and adds a
                // PointyHand image as m_pointyHand.
                Set(Ftue, "m_EndlessFTUEGO", Popup<EndlessTUE>("EndlessFTUE", "", "m_text", "Continue", "OnContinuePressed"),
                    "m_NoNetworkFTUEGO", Popup<NoNetworkFTUE>("NoNetworkFTUE", "No network: the video can't be shown.", "m_text", "Continue", "OnContinuePressed"),
                    "m_deathLineFTUEGO", Popup<DeathLineFTUE>("DeathLineFTUE", "Pegs that reach the line end the game!", null, "Close", "OnClosePress",
                        (g, d) => Set(d, "m_pointyHand", Image(g, "PointyHand").gameObject)));
                // Built as a scene object under Canvas, not as a prefab.
                Resurrection();
                // Reads the ThemeInventoryScriptable Resources entry, so that entry must be
                // loadable by this point.
                ThemePrefab = ThemeManager();

                // Every type in this assembly that declares a static AddToScene, public or not,
                // has it called with no arguments, in the order GetTypes returns the types.
                foreach (var t in typeof(Scene).Assembly.GetTypes())
                {
                    t.GetMethod("AddToScene", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(null, null);
                }

                // Added after all AddToScene calls, so what they add is already in the scene. Its
                // fields point at the canvas, the theme prefab and three Resources assets.
                Set(Add<PlinkoBootstrap>(null, "PlinkoBootstrap"), "m_canvas", canvas, "m_themeManager", ThemePrefab,
                    "m_gamesSettingsScriptable", Resources.Load<GameSettingsScriptable>("GameSettingsScriptable"),
                    "m_levelScriptable", Resources.Load<LevelsScriptable>("LevelsScriptable"),
                    "m_themeInventoryScriptable", Resources.Load<ThemeInventoryScriptable>("ThemeInventoryScriptable"));
            });
        }

        // A UI prefab (RectTransform root) named name with component T, filled by build.
        public static GameObject Ui<T>(string name, Action<GameObject, T> build) where T : Component
        {
            // The RectTransform is added before T and before build runs, so T and every child
            // built below sit on a UI transform.
            return Engine.Prefab(name, g =>
            {
                g.AddComponent<RectTransform>();
                build(g, g.AddComponent<T>());
            });
        }

        // A popup prefab: a text (into textField) and one button calling method.
        public static GameObject Popup<T>(string name, string text, string textField, string button, string method, Action<GameObject, T> more = null) where T : Component
        {
            // A "Text" child is always made but is stored in textField only when a field is named.
            // The button is named by button and calls method on the popup component.
            return Ui<T>(name, (g, c) =>
            {
                var t = Text(g, "Text", text);
                if (textField != null)
                {
                    Set(c, textField, t);
                }
                Button(g, button, c, method);
                // more runs last, after the text and button exist.
                more?.Invoke(g, c);
            });
        }

        /// <summary>
        /// Gives the AudioManager Clips and a mixer with six named groups, fifteen groups OneShot0
        /// to OneShot14, and four snapshots: All, None, Music and SFX.
        /// </summary>
        static void Audio(AudioManager audio)
        {
            var mixer = new AudioMixer("Mixer");
            foreach (var n in new[] { "Master", "Music", "SFX", "SFXSpinning", "SFXChore", "SFXOtherBallSounds" })
            {
                mixer.AddGroup(n);
            }
            var oneShots = Enumerable.Range(0, 15).Select(i => mixer.AddGroup("OneShot" + i)).ToArray();
            Set(audio, "m_audioClips", Clips, "m_audioMixer", mixer, "m_allSnapshot", mixer.AddSnapshot("All"), "m_noneSnapshot", mixer.AddSnapshot("None"),
                "m_musicSnapshot", mixer.AddSnapshot("Music"), "m_sfxSnapshot", mixer.AddSnapshot("SFX"), "m_oneShotGroups", oneShots);
        }

        /// <summary>
        /// Rows hold seven pegs 1.4 apart. A rows start at x = -4.2 and end at -4.2 + 6 × 1.4 =
        /// 4.2; B rows start half a spacing (0.7) further right, at -3.5. Rows are 1.6 apart from a
        /// start height of -7.
        /// </summary>
        static PegSettings PegSettings()
        {
            var s = ScriptableObject.CreateInstance<PegSettings>();
            s.pegsInRow = 7;
            s.pegSpacing = 1.4f;
            s.m_startHeight = -7f;
            s.m_rowSpacing = 1.6f;
            s.m_positionStartA = Engine.Prefab("PegRowStartA", g => g.transform.position = new Vector3(-4.2f, 0, 0));
            s.m_positionStartB = Engine.Prefab("PegRowStartB", g => g.transform.position = new Vector3(-3.5f, 0, 0));
            // Only the round peg gets a circle collider; the square, triangle and pentagon prefabs
            // each get a PolygonCollider2D.
            s.m_standardRoundPegs = new[] { PegPrefab<Peg>("RoundPeg", true) };
            s.m_standardSquarePegs = new[] { PegPrefab<Peg>("SquarePeg", false) };
            s.m_standardTrianglePegs = new[] { PegPrefab<Peg>("TrianglePeg", false) };
            s.m_standardPentagonPegs = new[] { PegPrefab<Peg>("PentagonPeg", false) };
            return s;
        }

        // A peg prefab with component T (tag PEG, value text, animator states and their events, burst VFX, hit sounds).
        public static GameObject PegPrefab<T>(string name, bool round, Action<GameObject, T> more = null) where T : Peg
        {
            return Engine.Prefab(name, g =>
            {
                g.tag = "PEG";
                if (round)
                {
                    // A radius of 0.4 matches the offset Hits uses for a peg's contact point.
                    g.AddComponent<CircleCollider2D>().radius = 0.4f;
                }
                else
                {
                    g.AddComponent<PolygonCollider2D>();
                }
                var peg = g.AddComponent<T>();
                g.AddComponent<UIAnimator>();
                // Five states with lengths in seconds, plus an AnimEventKillPeg event entry at
                // 0.25 s.
                Anim(g, "StartState", 0.5f, "NearDeath", 1f, "Budge", 0.5f, "HitPulse", 0.2f, "Destroyed", 0.5f, Ev(0.25f, "AnimEventKillPeg"));
                // Each peg prefab gets one burst prefab, reused for the plain VFX slot and all
                // four coloured slots.
                var burst = Vfx(name + "Burst");
                Set(peg, "m_backgroundSprite", Sprite(g, name + "Shadow"), "m_foregroundSprite", Sprite(g, name), "m_text", Tmp3D(g, "Value"),
                    "m_VFX", burst, "m_VFXRed", burst, "m_VFXGreen", burst, "m_VFXYellow", burst, "m_VFXBlue", burst, "m_moveSpeed", 4f, "m_hitSounds", PegSounds);
                more?.Invoke(g, peg);
            });
        }

        // A short-lived effect prefab (placeholder art, gone after a second).
        public static GameObject Vfx(string name)
        {
            return Engine.Prefab(name, g =>
            {
                Sprite(g, name);
                g.AddComponent<AutoDestroy>().lifetime = 1f;
            });
        }

        // A ball prefab with component T (tag BALL, body, collider).
        public static GameObject BallPrefab<T>(string name, Action<GameObject, T> more = null) where T : Ball
        {
            // The 0.25 circle radius is the one Hits.Collide reads after casting the ball's
            // collider.
            return Engine.Prefab(name, g =>
            {
                g.tag = "BALL";
                Sprite(g, name);
                g.AddComponent<Rigidbody2D>();
                g.AddComponent<CircleCollider2D>().radius = 0.25f;
                var ball = g.AddComponent<T>();
                // Every ball prefab gets its own "BallInBasket" effect prefab.
                Set(ball, "m_VFX_Winner", Vfx("BallInBasket"));
                more?.Invoke(g, ball);
            });
        }

        /// <summary>
        /// The plain Ball variant, used for SimBall and for each ball theme.
        /// </summary>
        static GameObject BallPrefab(string name)
        {
            return BallPrefab<Ball>(name);
        }

        // A cannon prefab with component T: rotation root with spawn points below it, aim lines, ball count text.
        public static GameObject CannonPrefab<T>(string name, int spawns = 1, Action<GameObject, T> more = null) where T : Cannon
        {
            return Engine.Prefab(name, g =>
            {
                var c = g.AddComponent<T>();
                var root = Child(g, "RotationRoot");
                Sprite(root, name);
                var points = new Transform[spawns];
                var lines = new LineRenderer[spawns];
                for (int i = 0; i < spawns; i++)
                {
                    points[i] = Child(root, "SpawnPos" + i).transform;
                    // Spawn points fan out around the centre. With three spawns, i - 1 gives -1,
                    // 0, 1, so x is -0.3, 0 and 0.3 at y = -1, at angles -15°, 0° and 15°. A
                    // single spawn sits unrotated at (0,-1).
                    points[i].localPosition = new Vector3(0.3f * (i - (spawns - 1) / 2f), -1f, 0);
                    points[i].localRotation = Quaternion.Euler(0, 0, 15f * (i - (spawns - 1) / 2f));
                    // One aim line per spawn point, each on a child of the cannon root rather than
                    // the rotation root.
                    lines[i] = Add<LineRenderer>(g, "AimLine" + i);
                }
                // m_arcLengths holds one zero per spawn point, and rotation is limited to -70..70.
                Set(c, "m_spawnPos", points, "m_prefabBallToSimulate", SimBall, "m_prefabBounceBall", BounceBall, "m_fireDelay", 0.1f, "m_fireForce", 12f,
                    "m_minRotate", -70f, "m_maxRotate", 70f, "m_lineRenderer", lines, "m_text", Tmp3D(g, "BallCount"), "m_arcLengths", new int[spawns],
                    "m_arcBounces", 1, "m_rotationRoot", root.transform);
                more?.Invoke(g, c);
            });
        }

        // A basket prefab with component T: the "WINNER" trigger, count text, animator states given as in Anim.
        public static GameObject BasketPrefab<T>(string name, params object[] states) where T : Basket
        {
            return Engine.Prefab(name, g =>
            {
                var b = g.AddComponent<T>();
                g.AddComponent<UIAnimator>();
                Anim(g, states);
                Sprite(g, name);
                // This "Winner" box is the trigger Hits finds by its "WINNER" tag for the basket
                // command.
                var w = Add<BoxCollider2D>(g, "Winner");
                w.isTrigger = true;
                w.gameObject.tag = "WINNER";
                Set(b, "m_maxMove", 3f, "m_speedMod", 1f, "m_textCount", Text(g, "Count"), "m_SFX_NewBall", Child(g, "NewBallSFX", false),
                    "m_VFX_NewBall", Child(g, "NewBallVFX", false), "m_plusBallCount", Tmp3D(Child(g, "PlusBall", false), "Text"));
            });
        }

        /// <summary>
        /// Lays the level out top to bottom: HUD marker at y 9.2, cannon controller at 8, basket
        /// controller at -8.5 and Finish trigger at -11, between walls at x = ±5.7.
        /// </summary>
        static GameObject Level()
        {
            return Engine.Prefab("Level", g =>
            {
                var level = g.AddComponent<Level>();
                var cc = Child(g, "CannonController");
                cc.transform.localPosition = new Vector3(0, 8f, 0);
                var cannons = cc.AddComponent<CannonController>();
                cc.AddComponent<UIAnimator>();
                // The ChangeCannon event entries fire at 0.5 s and 1 s.
                Anim(cc, "StartState", 0.5f, "ChangeCannon", 1f, Ev(0.5f, "AnimEventChangeCannon"), Ev(1f, "AnimEventChangeCannonFinished"));
                Set(cannons, "m_cannonContainer", Child(cc, "Cannon").transform);
                var bc = Child(g, "BasketController");
                bc.transform.localPosition = new Vector3(0, -8.5f, 0);
                var baskets = bc.AddComponent<BasketController>();
                bc.AddComponent<UIAnimator>();
                Anim(bc, "StartState", 0.5f, "ChangeBasket", 1f, Ev(0.5f, "AnimEventChangeBucket"));
                Set(baskets, "m_basketContainer", Child(bc, "Basket").transform,
                    "m_prefabBasketNormal", BasketPrefab<NormalBasket>("NormalBasket", "StartState", 0.5f, "BallCountComplete", 1f, "MoveBackUp", 0.5f),
                    "m_prefabBasketBonus", BasketPrefab<BonusBasket>("BonusBasket", "StartState", 0.5f, "BasketFull", 1f, "PowerUpWon", 1f, Ev(0.5f, "AnimEventShowPowerUpAvailable")));
                var marker = Child(g, "HUDMarker");
                marker.transform.localPosition = new Vector3(0, 9.2f, 0);
                var ftue = Child(g, "FirstRoundsFTUE", false);
                Set(level, "m_backgroundContainer", Child(g, "Background").transform, "m_backgroundTileSimple", Art("BackgroundTileSimple"),
                    "m_backgroundTileRibbed", Art("BackgroundTileRibbed"), "m_backgroundTilesColors", new[] { Color.white, Color.grey },
                    "m_basketController", baskets, "m_cannonController", cannons, "m_hudMarker", marker,
                    "m_firstRoundsFTUE", ftue, "m_ftueText", Tmp3D(ftue, "Text", "Drag to aim, let go to fire"));
                // Two 0.2 × 20 walls named by their side, each carrying the Wall component that
                // Hits looks up for the wall command.
                foreach (var x in new[] { -5.7f, 5.7f })
                {
                    var wall = Add<BoxCollider2D>(g, x < 0 ? "WallLeft" : "WallRight");
                    wall.size = new Vector2(0.2f, 20f);
                    wall.transform.localPosition = new Vector3(x, 0, 0);
                    wall.gameObject.AddComponent<Wall>();
                }
                // A 12-wide trigger tagged "Finish", below the basket; Hits moves balls onto it
                // for out and allout.
                var finish = Add<BoxCollider2D>(g, "Finish");
                finish.isTrigger = true;
                finish.size = new Vector2(12f, 1f);
                finish.gameObject.tag = "Finish";
                finish.transform.localPosition = new Vector3(0, -11f, 0);
            });
        }

        static GameObject XPBar()
        {
            // The tooltip, bar and glow each get an animator. The TreasureBox button calls
            // OpenRewardBar, and the reward screen prefab is built inside this build.
            return Ui<XPBar>("XPBar", (g, x) =>
            {
                var tip = Panel(g, "ToolTip");
                tip.AddComponent<UIAnimator>();
                Anim(tip, "XPToolTipReveal", 0.5f, "XPToolTipHide", 0.5f);
                var box = Button(g, "TreasureBox", x, "OpenRewardBar").gameObject;
                Text(Image(box, "Image").gameObject, "Text");
                Set(x, "m_toolTipAnim", tip, "m_XPText", Text(g, "XP"), "m_xpBarText", Text(tip, "Text"), "m_levelText", Text(g, "Level"),
                    "m_barAnim", Anim(Panel(g, "Bar"), "XPBar0to100Percent", 1f), "m_flashingBarAnim", Anim(Panel(g, "Glow"), "XPBarGlow", 0.5f, "XPBarNotGlow", 0.5f),
                    "m_TreasureBox", box.transform, "m_rewardScreen", RewardScreen());
            });
        }

        static GameObject RewardScreen()
        {
            // In the reward screen, Equip and Close sit under the Buttons group, and NoThanks is
            // created hidden.
            return Ui<XPRewardScreen>("XPRewardScreen", (g, r) =>
            {
                g.AddComponent<UIAnimator>();
                Anim(g, "XPRewardSequenceReveal", 1f, "XPBoxAttractLoop", 1f, "RewardOpen", 1f, "RewardOpenedLoop", 1f, "XPRewardSequenceExit", 0.5f, "Default", 0.5f);
                Text(g, "Title", "Level up!");
                Button(g, "Hide", r, "Hide");
                Button(g, "Box", r, "OnUnlockItemPressed", "Open");
                var group = Panel(g, "Buttons", false);
                var noThanks = Button(g, "NoThanks", r, "OnNoThanksPressed").gameObject;
                noThanks.SetActive(false);
                Set(r, "m_cupName", Text(g, "Name"), "m_cupImage", Image(g, "Picture"), "m_chanceText", Text(g, "Chance"), "m_buttonsGroup", group,
                    "m_rerollButton", Button(g, "Reroll", r, "OnRerollPressed"), "m_noThanksButton", noThanks,
                    "m_equipButton", Button(group, "Equip", r, "OnEquipPressed"), "m_laterButton", Button(group, "Close", r, "OnClosePressed"));
            });
        }

        /// <summary>
        /// Registers prefab at "Prefabs/Screens/" + path, for example "Prefabs/Screens/HomeMenu",
        /// and returns the same prefab so it can also be stored in a field.
        /// </summary>
        static GameObject Screen(string path, GameObject prefab)
        {
            Resources.Register("Prefabs/Screens/" + path, prefab);
            return prefab;
        }

        static GameObject LoadingScreen()
        {
            return Screen("LoadingScreen", Ui<LoadingScreen>("LoadingScreen", (g, l) =>
            {
                Text(g, "Title", "Loading...");
                var spinner = Panel(g, "Spinner");
                spinner.AddComponent<UIAnimator>();
                Anim(spinner, "TickRipple", 1f);
                Set(l, "m_loadingSpinngerAnim", spinner);
            }));
        }

        static GameObject HomeMenu()
        {
            return Screen("HomeMenu", Ui<HomeMenu>("HomeMenu", (g, h) =>
            {
                Text(g, "Title", "Home");
                foreach (var b in new[] { "Play", "Challenge", "Customise", "Settings" })
                {
                    // Play, Challenge, Customise and Settings call OnPlayPressed,
                    // OnChallengePressed and so on; Commands.Press finds them by these names.
                    Button(g, b, h, "On" + b + "Pressed");
                }
                var p = Panel(g, "SettingsPopUp", false);
                var s = p.AddComponent<SettingsPopUp>();
                Text(p, "Title", "Settings");
                // Both sound buttons call OnSoundPress; the popup stores their GameObjects.
                Set(s, "m_audioOnObject", Button(p, "SoundOn", s, "OnSoundPress").gameObject, "m_audioOffObject", Button(p, "SoundOff", s, "OnSoundPress").gameObject,
                    "m_crossPromoAmbientContainer", Panel(p, "CrossPromo"), "m_crossPromoAmbientModel", Panel(p, "CrossPromoModel", false),
                    "m_restoreText", Text(p, "RestoreText", "Purchases restored"));
                // Pairs a button name with the SettingsPopUp method it calls: Rate calls
                // Evaluation and Close calls OnQuitPressed.
                foreach (var (b, m) in new[] { ("Email", "OnEmailPressed"), ("Twitter", "OnTwitterPressed"), ("Facebook", "OnFacebookPressed"),
                    ("Tens", "OnTensPressed"), ("Restore", "OnRestorePurchases"), ("Rate", "Evaluation"), ("Close", "OnQuitPressed") })
                {
                    Button(p, b, s, m);
                }
                Set(h, "m_settingsPopUp", s, "m_XPBar", XPBarPrefab);
            }));
        }

        static GameObject GameScreen()
        {
            return Screen("GameScreen", Ui<GameplayScreen>("GameScreen", (g, s) =>
            {
                var hud = Panel(g, "HUD");
                var round = Text(hud, "Round");
                var pause = Button(hud, "Pause", s, "OnPausePressed");
                // The pause button and the power-up panel sit 440 units left and right of the HUD
                // centre.
                pause.transform.localPosition = new Vector3(-440f, 0, 0);
                var pu = Panel(hud, "PowerUpAvailable");
                pu.transform.localPosition = new Vector3(440f, 0, 0);
                var available = pu.AddComponent<PowerUpAvailable>();
                Anim(pu, "Intro", 0.5f, "Default", 0.5f);
                var use = Button(pu, "PowerUp", available, "OnUsePowerUpPressed");
                Set(available, "m_powerUpButton", use, "m_hitArea", use.transform);
                var ftue = Panel(g, "FirstRoundsFTUE");
                Text(ftue, "Text", "Drag to aim, let go to fire");
                Set(s, "m_roundText", round, "m_hudRoot", hud.transform, "m_pauseButton", pause.transform, "m_powerUpAvailable", available,
                    "m_firstRoundsFTUE", ftue, "m_XPBar", XPBarPrefab);
            }));
        }

        static GameObject ChallengeMenu()
        {
            return Screen("ChallengeMenu", Ui<ChallengeMenu>("ChallengeMenu", (g, c) =>
            {
                Text(g, "Title", "Challenges");
                var scroll = AddUI<ScrollRect>(g, "Scroll");
                var grid = AddUI<GridLayoutGroup>(scroll.gameObject, "Grid");
                // The grid has three columns and becomes the scroll view's content.
                grid.constraintCount = 3;
                scroll.content = (RectTransform)grid.transform;
                Button(g, "Back", c, "OnBackPressed");
                // A cell's m_levelText is the label of its Level button.
                Set(c, "m_scrollView", scroll, "m_grid", grid, "m_XPBar", XPBarPrefab, "m_LevelSelectPrefab", Ui<LevelSelectCell>("LevelSelectCell", (cg, cell) =>
                    Set(cell, "m_levelText", Button(cg, "Level", cell, "OnPressed").GetComponentInChildren<Text>(), "m_lockedObject", Text(cg, "Locked", "locked"))));
            }));
        }

        static GameObject CustomiseScreen()
        {
            return Screen("CustomiseScreen", Ui<PlinkoCustomiseScreen>("CustomiseScreen", (g, c) =>
            {
                Text(g, "Title", "Customise");
                Button(g, "Back", c, "OnBackPressed");
                // The category title prefab is a bare RectTransform with a Text. Item cells call
                // OnCellPressed from their Item button.
                Set(c, "m_container", Panel(g, "Items").transform, "m_XPBar", XPBarPrefab,
                    "m_categoryTitlePrefab", Engine.Prefab("CategoryTitle", t => { t.AddComponent<RectTransform>(); t.AddComponent<Text>(); }),
                    "m_cellPrefab", Ui<PlinkoInventoryItemCell>("ItemCell", (cg, cell) => Set(cell, "m_title", Button(cg, "Item", cell, "OnCellPressed").GetComponentInChildren<Text>(),
                        "m_titleLockedImage", Image(cg, "TitleLocked"), "m_image", Image(cg, "Image"), "m_lockedObject", Text(cg, "Locked", "locked"),
                        "m_equippedObject", Text(cg, "Equipped", "equipped"))));
            }));
        }

        /// <summary>
        /// Unlike the screens above, this prefab is not registered under Resources; it is only
        /// stored in a GameManager field.
        /// </summary>
        static GameObject PauseMenu()
        {
            return Ui<PauseMenu>("PauseMenu", (g, p) =>
            {
                Text(g, "Title", "Paused");
                Button(g, "Resume", p, "OnPauseClosedPressed");
                Button(g, "Restart", p, "OnRetryPressed");
                Button(g, "Quit", p, "OnQuitPressed");
                // The AreYouSure prefab is built inside this one; its m_cancelText is the label of
                // its No button.
                Set(p, "m_audioOnObject", Button(g, "SoundOn", p, "OnSoundPress"), "m_audioOffObject", Button(g, "SoundOff", p, "OnSoundPress"),
                    "m_prefabAreYouSure", Ui<AreYouSureMenu>("AreYouSureMenu", (a, m) =>
                    {
                        Set(m, "m_confirmText", Text(a, "Question"), "m_cancelText", Button(a, "No", m, "OnCancelPressed").GetComponentInChildren<Text>());
                        Button(a, "Yes", m, "OnConfirmPressed");
                    }));
            });
        }

        /// <summary>
        /// Like the pause menu, only stored in a GameManager field, not registered under Resources.
        /// </summary>
        static GameObject LevelFinished()
        {
            return Ui<LevelFinished>("LevelFinished", (g, l) =>
            {
                Text(g, "Title", "Game over");
                Set(l, "m_roundText", Text(g, "Round"), "m_bestText", Text(g, "Best"), "m_xpText", Text(g, "XP"));
                Button(g, "Restart", l, "OnRestartPressed");
                Button(g, "Home", l, "OnHomePressed");
            });
        }

        static void Resurrection()
        {
            // The fields are assigned directly. The Yes and No buttons get no target or method,
            // only the labels "Watch video" and "No thanks", which Press can match.
            var r = AddUI<CanResurrectionUI>(Canvas, "Resurrection");
            var panel = Panel(r.gameObject, "ResurrectionPanel", false);
            Text(panel, "Title", "Continue?");
            r.m_Mask = Image(panel, "Mask");
            r.m_YesButton = Button(panel, "Yes", null, null, "Watch video");
            r.m_NoButton = Button(panel, "No", null, null, "No thanks");
            r.g_ResurrectionUI = panel;
        }

        /// <summary>
        /// Builds one theme accessor per inventory item and wraps them all in an
        /// InventoryItemThemeManager prefab.
        /// </summary>
        static GameObject ThemeManager()
        {
            var inv = Resources.Load<ThemeInventoryScriptable>("ThemeInventoryScriptable").inventoryContainer;
            var items = new List<InventoryItemAccessor>();
            foreach (var item in inv.inventoryItems)
            {
                // The category code comes from the category whose objectID equals the item's
                // categoryID.
                string cat = inv.inventoryCategories.First(c => c.objectID == item.categoryID).code, id = item.clientID;
                InventoryItemAccessor a;
                if (cat == "ball")
                {
                    // "ball" gives a ball prefab, "cannon" a CannonNormal with one spawn point,
                    // and any other code a background sprite prefab, each named with the item's
                    // clientID.
                    a = Make<BallThemeAccessor>(x => x.ball = BallPrefab("Ball_" + id));
                }
                else if (cat == "cannon")
                {
                    a = Make<CannonThemeAccessor>(x => x.cannon = CannonPrefab<CannonNormal>("Cannon_" + id));
                }
                else
                {
                    a = Make<BackgroundThemeAccessor>(x => x.background = Engine.Prefab("Background_" + id, g => Sprite(g, "Background_" + id)));
                }
                a.clientID = id;
                a.category = cat;
                a.localisationKey = item.name;
                // The code is capitalised after a prefix: "ball" becomes "Category.Ball".
                a.categoryLocalisationKey = "Category." + char.ToUpper(cat[0]) + cat.Substring(1);
                a.displayImage = Art(id);
                // True only for the first item seen in each category. Items ball A, ball B and
                // cannon C give A true, B false and C true.
                a.isDefault = !items.Any(i => i.category == cat);
                items.Add(a);
            }
            return Engine.Prefab("InventoryItemThemeManager", g => Set(g.AddComponent<InventoryItemThemeManager>(), "m_items", items.ToArray()));
        }

        /// <summary>
        /// Creates a ScriptableObject of type T, lets fill set its fields, and returns it.
        /// </summary>
        static T Make<T>(Action<T> fill) where T : ScriptableObject
        {
            var t = ScriptableObject.CreateInstance<T>();
            fill(t);
            return t;
        }
    }
}
