/*
 * Builds the game's scene in code. First come the layers and the magnet's collision rule, then the
 * Main object with MainModel, sounds and ads, then the cameras and interface root, the runner, the
 * four menus and the level. Prefab-like objects (road pieces, traps, coins, power-ups, rows,
 * decorations) are created under an inactive Assets holder so their scripts stay idle. Fill turns
 * a layout string and a binding's empty public fields into named widget objects. Build wires the
 * parts in order: the player gets the menus, the level gets the player, cameras and menus, and
 * MainModel gets the level, player and camera rig last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Model.Level;
using Assets.Scripts.Model.Player;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds in code what the game's scene holds: its objects, the game's components with the
    /// values an inspector would set, and the prefabs, kept under an inactive holder as assets.
    /// Art is left out: meshes are empty renderers and sounds blank clips.
    /// </summary>
    public static class Scene
    {
        /// <summary>The project's layers, from 8 on, as Constants names them, and the magnet's.</summary>
        public static readonly string[] Layers =
        {
            "Player", "Pick Up", "Power Up", "GUI", "Trap Forward Obstacle", "Trap Abyss",
            "Trap Bottom Knives", "Trap Side Knives", "Trap Fire", "Tap Target", "Magnet"
        };

        /// <summary>
        /// The object holding MainModel. Program sends the sign-in messages to it.
        /// </summary>
        public static GameObject Main;
        /// <summary>
        /// Kept so Program's Show can read the level's state, road and velocity.
        /// </summary>
        public static LevelController Level;

        /// <summary>
        /// Holder made inactive before anything is put under it. Its children are inactive in the
        /// hierarchy, so their components get no Awake, Start or Update calls while they sit here.
        /// </summary>
        private static Transform assets;

        public static void Build()
        {
            // Eleven names fill layers 8 to 18: Player is 8, GUI is 11 and Magnet is 18.
            for (var i = 0; i < Layers.Length; i++) LayerMask.SetLayerName(8 + i, Layers[i]);
            // The physics settings: the magnet meets only coins.
            for (var i = 0; i < 32; i++) Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Magnet"), i, i != LayerMask.NameToLayer("Pick Up"));
            // 720 wide, matching the UI root's target width of 720 and the centre that Program
            // taps and swipes from.
            Screen.SetResolution(720, 1280, true);

            // MainModel first: its Start must run before the other scripts'.
            Main = Go("Main");
            // Sounds and AdSupport sit on the same object as MainModel, which holds references to
            // both.
            var mainModel = Main.AddComponent<MainModel>();
            mainModel.Sounds = Main.AddComponent<Sounds>();
            mainModel.AdSupport = Main.AddComponent<AdSupport>();
            string[] powerSounds = { "Power Boost", "Power Magnet", "Power Gems", "Power Coins", "Power Energy", "Power Slow" };
            // Sixteen bindings: ten effect sounds, then the six power sounds that the Power
            // bindings name as their sound keys. Each group is the id with trailing 1 and 2
            // removed, cut at the first space. So "Jump1" and "Jump2" share the group "Jump", and
            // "Death Abyss" is in the group "Death".
            mainModel.Sounds.SoundBinding = new[] { "Coin", "Jump1", "Jump2", "Land", "Slide1", "Slide2", "Death Abyss", "Death Obstacle", "Death Knives", "Death Fire" }
                .Concat(powerSounds)
                .Select(id => new SoundBinding { Id = id, Group = id.TrimEnd('1', '2').Split(' ')[0], Clip = new AudioClip(id), Delay = 0.05f })
                .ToArray();
            mainModel.Sounds.Music = new AudioClip("Music");

            assets = Go("Assets").transform;
            // Deactivated before any prefab is parented under it, so components added to those
            // prefabs later never start.
            assets.gameObject.SetActive(false);

            // Cameras: the game camera on a rig that turns with the road, the interface camera.
            var rig = Go("Camera Rig");
            var repeater = rig.AddComponent<CameraRepeater>();
            var cameraObject = Go("Main Camera", rig.transform);
            // The MainCamera tag is what Unity's Camera.main looks up.
            cameraObject.tag = "MainCamera";
            repeater.Camera = cameraObject.AddComponent<Camera>();
            repeater.Camera.farClipPlane = 200f;
            // Every interface object is put on the GUI layer, because Go sets the layer of one
            // object only and children do not inherit it.
            var gui = LayerMask.NameToLayer("GUI");
            var uiRoot = Go("UI Root", null, gui);
            uiRoot.AddComponent<UIRoot>();
            uiRoot.AddComponent<AdjustHeight>().TargetWidth = 720;
            uiRoot.AddComponent<ScreenshotHelper>();
            var uiCamera = Go("UI Camera", uiRoot.transform, gui);
            repeater.InterfaceCamera = uiCamera.AddComponent<Camera>();
            repeater.InterfaceCamera.orthographic = true;
            uiCamera.AddComponent<UICamera>();
            // Coin Target is a point in the UI root's local space, given to the camera repeater.
            repeater.CoinTarget = Go("Coin Target", uiRoot.transform, gui).transform;
            repeater.CoinTarget.localPosition = new Vector3(-0.4f, 0.9f, 0f);

            var minimap = Go("Minimap Camera");
            var viewport = minimap.AddComponent<UIViewport>();
            minimap.AddComponent<Camera>().orthographic = true;
            // The minimap's corners are children of the game camera, 5 units in front of it and
            // one unit to each side, so they move and turn with it.
            viewport.topLeft = Go("Minimap Top Left", cameraObject.transform).transform;
            viewport.topLeft.localPosition = new Vector3(-1f, 1f, 5f);
            viewport.bottomRight = Go("Minimap Bottom Right", cameraObject.transform).transform;
            viewport.bottomRight.localPosition = new Vector3(1f, -1f, 5f);

            var fps = Go("Fps", uiRoot.transform, gui).AddComponent<FpsCounter>();
            fps.Frequency = 1f;
            fps.Label = Go("LabelFps", fps.transform, gui).AddComponent<UILabel>();
            fps.LabelVelocity = Go("LabelVelocity", fps.transform, gui).AddComponent<UILabel>();

            // The runner is built before the menus because the main menu shows its head.
            var player = BuildPlayer(repeater);

            // Menus, with widgets named as the binding fields that hold them.
            var mainMenu = Go("Main Menu", uiRoot.transform, gui).AddComponent<MainMenuBinding>();
            // Child 0 of the model is the Head object, the first child BuildPlayer adds to it.
            mainMenu.PlayerHead = player.ModelTransform.GetChild(0);
            mainMenu.SpriteSoundOn = "sound_on";
            mainMenu.SpriteSoundOff = "sound_off";
            mainMenu.SkillRowHeight = 100f;
            mainMenu.PowerRowHeight = 120f;
            // The row prefabs are set before Fill, and Fill keeps fields that already hold a
            // value, so these GameObject fields are not replaced by empty widgets.
            mainMenu.SkillRowPrefab = SkillRowPrefab();
            mainMenu.PowerRowPrefab = PowerRowPrefab();
            // For example, "PanelSettings: ButtonSounds …" puts ButtonSounds under PanelSettings,
            // and "ButtonSounds: SpriteSounds" puts SpriteSounds under that button. Panel has no
            // parent entry, so it goes under the main menu itself.
            Fill(mainMenu, "Panel: ButtonSettings ButtonSkills ButtonScores ButtonRate ButtonHardcore SpeechBubble;" +
                           "PanelSettings: ButtonSounds ButtonMusic ButtonTutorial ButtonSettingsBack; ButtonSounds: SpriteSounds;" +
                           "ButtonMusic: SpriteMusic; ButtonTutorial: SpriteCheckTutorial;" +
                           "PanelSkills: LabelSkillsCurrency ScrollSkillsRoot ButtonSkillsBack;" +
                           "PanelScores: LabelScoreTotal LabelScoreDistance LabelScorePureDistance LabelScoreLifetime LabelScoreHardcore ButtonScoresBack;" +
                           "PanelPowers: LabelPowersCurrencyMain LabelPowersCurrencyGreater ScrollPowersRoot ButtonPowersBack");
            // Fill only creates plain objects for GameObject fields, so the scroll views are added
            // to these roots afterwards.
            mainMenu.ScrollSkillsRoot.AddComponent<UIScrollView>();
            mainMenu.ScrollPowersRoot.AddComponent<UIScrollView>();
            // Energy gets no icon. It is also the one power made unselectable in BuildPlayer. Each
            // icon is named "PowerIcon" plus the type and starts hidden.
            mainMenu.PowerIcons = PowerUpTypeExt.All.Where(t => t != PowerUpType.Energy)
                .Select(t => new PowerIconBinding { Type = t, Icon = Sprite("PowerIcon " + t, mainMenu.transform, "icon_" + t) })
                .ToArray();
            foreach (var icon in mainMenu.PowerIcons) icon.Icon.SetActive(false);

            var gameMenu = Go("Game Menu", uiRoot.transform, gui).AddComponent<GameMenuBinding>();
            Fill(gameMenu, "Panel: ButtonPause SpritePower LabelDistance LabelCoins BestScorePopup PanelTutorial;" +
                           "PanelGameOver: ButtonGameOverRespawn LabelGameOverCoins ButtonGameOverQuit WindowGameOverResults ButtonGameOverReplay;" +
                           "WindowGameOverResults: LabelGameOverDistance LabelGameOverGems; ButtonGameOverRespawn: LabelGameOverPrice;" +
                           "ButtonGameOverQuit: LabelGameOverQuit");
            // The popup gets a tween child and a text child after Fill has made it.
            Go("Best Score Tween", gameMenu.BestScorePopup.transform, gui).AddComponent<UITweener>();
            Go("Best Score Text", gameMenu.BestScorePopup.transform, gui).AddComponent<UILabel>().text = "New best!";

            var pauseMenu = Go("Pause Menu", uiRoot.transform, gui).AddComponent<PauseMenuBinding>();
            Fill(pauseMenu, "Panel: LabelCountdown ButtonResume ButtonQuit SpriteDarkCover WindowQuitConfirm; WindowQuitConfirm: ButtonQuitYes ButtonQuitNo");

            var servicesMenu = Go("Game Services Menu", uiRoot.transform, gui).AddComponent<GameServicesMenuBinding>();
            Fill(servicesMenu, "Panel: ButtonYes ButtonNo; Grid: ButtonGooglePlus ButtonLeaderboards ButtonAchievements ButtonFacebook; ButtonGooglePlus: IconGooglePlusStatus");
            // Moves the services grid under the main menu's panel, so the service buttons sit with
            // the main menu rather than with their own panel.
            servicesMenu.Grid.transform.parent = mainMenu.Panel.transform;
            servicesMenu.IconGooglePlusStatus.AddComponent<UISprite>().spriteName = "status_signed_out";

            var facebook = Go("Facebook", uiRoot.transform, gui).AddComponent<FacebookController>();
            // The login button gets its own collider, because it is created here, not by Fill,
            // which adds colliders only to objects whose names start with Button.
            facebook.ButtonLogin = Go("ButtonLogin", servicesMenu.ButtonFacebook.transform, gui);
            facebook.ButtonLogin.AddComponent<BoxCollider>();
            facebook.IconLoginStatus = Sprite("IconLoginStatus", facebook.ButtonLogin.transform, "status_signed_out");
            facebook.Grid = servicesMenu.Grid;

            // The tutorial binding lives on the game menu's tutorial panel, and its Panel field
            // points at that same object.
            var tutorialMenu = gameMenu.PanelTutorial.AddComponent<TutorialMenuBinding>();
            tutorialMenu.Panel = gameMenu.PanelTutorial;
            // Seven hints. Tilt and double tap have no matching swipe or tap gesture, so their
            // motion is None.
            tutorialMenu.Items = new[]
            {
                Hint(tutorialMenu, TutorialType.RoadTurn, UserMotionType.SwipeLeft, "hint_swipe_left"),
                Hint(tutorialMenu, TutorialType.RoadTurn, UserMotionType.SwipeRight, "hint_swipe_right"),
                Hint(tutorialMenu, TutorialType.RoadJump, UserMotionType.SwipeUp, "hint_swipe_up"),
                Hint(tutorialMenu, TutorialType.RoadSlide, UserMotionType.SwipeDown, "hint_swipe_down"),
                Hint(tutorialMenu, TutorialType.RoadTap, UserMotionType.Tap, "hint_tap"),
                Hint(tutorialMenu, TutorialType.RoadTilt, UserMotionType.None, "hint_tilt"),
                Hint(tutorialMenu, TutorialType.RoadDoubleTap, UserMotionType.None, "hint_double_tap")
            };

            // The player must hold its menus before BuildLevel links it to the level.
            player.GameMenuBinding = gameMenu;
            player.TutorialMenuBinding = tutorialMenu;
            player.MainMenuBinding = mainMenu;

            // The level is built last because it needs the player, camera rig and all four menus.
            // MainModel is given its references only after that.
            Level = BuildLevel(player, repeater, gameMenu, pauseMenu, mainMenu, servicesMenu);
            mainModel.LevelController = Level;
            mainModel.PlayerController = player;
            mainModel.CameraRepeater = repeater;
        }

        private static PlayerController BuildPlayer(CameraRepeater repeater)
        {
            var layer = LayerMask.NameToLayer("Player");
            // The root starts at Constants.InitialPosition on the Player layer. Its kinematic
            // rigidbody lets only its transform move it, while it still takes part in trigger
            // contacts.
            var root = Go("Player", null, layer);
            root.transform.position = Constants.InitialPosition;
            var player = root.AddComponent<PlayerController>();
            root.AddComponent<Rigidbody>().isKinematic = true;

            // The body's collider sits on the model, so a jump lifts it and a slide lowers it.
            var model = Go("Model", root.transform, layer);
            var body = model.AddComponent<BoxCollider>();
            // With a centre of 1.05 and a height of 1.7, the box spans 0.2 to 1.9 above the
            // model's origin.
            body.center = new Vector3(0f, 1.05f, 0f);
            body.size = new Vector3(0.8f, 1.7f, 0.8f);
            // Head is the model's first child, which the main menu reads with GetChild(0).
            Go("Head", model.transform, layer).transform.localPosition = new Vector3(0f, 1.8f, 0f);
            player.Animator = model.AddComponent<Animator>();
            player.ModelTransform = model.transform;
            player.ModelRoot = model;
            var shadow = Go("Shadow", root.transform, layer);
            player.ShadowTransform = shadow.transform;
            player.ShadowRoot = shadow;
            // The magnet's wide box, part of the runner's body, reaches the three coin lanes ahead.
            player.MagnetRoot = Go("Magnet", root.transform, LayerMask.NameToLayer("Magnet"));
            // The box spans x from -3 to 3, y from -1 to 3 and z from -1 to 7 around the root.
            // That covers the coin lanes at -1.2, 0 and 1.2, and its layer meets only Pick Up.
            Box(player.MagnetRoot, new Vector3(0f, 1f, 3f), new Vector3(6f, 4f, 8f), false);
            player.SlideEffectLeft = Go("Slide Dust Left", root.transform, layer).AddComponent<ParticleSystem>();
            player.SlideEffectRight = Go("Slide Dust Right", root.transform, layer).AddComponent<ParticleSystem>();
            player.BodyExplosion = Go("Body Explosion", root.transform, layer).AddComponent<ParticleSystem>();
            player.BodyBurned = Go("Body Burned", root.transform, layer).AddComponent<ParticleSystem>();
            player.PickUpEffect = Go("Pick Up Effect", root.transform, layer).AddComponent<ParticleSystem>();
            player.ImmunityEffect = new[] { "Immunity Outer", "Immunity Middle", "Immunity Inner" }.Select(n => Go(n, root.transform, layer)).ToArray();

            player.CameraRepeater = repeater;
            player.JumpDistance = 10f;
            player.JumpHeight = 1.6f;
            player.JumpReactivity = 1.5f;
            player.SlideDistance = 8f;
            player.TurnMotionDistance = 15f;
            player.MaxEnergy = 100f;
            player.PowerFillAmount = 100f;
            player.SpritePowerFill = "power_fill";
            player.SpritePowerFull = "power_full";
            player.SpritePowerCooldown = "power_cooldown";
            // Every skill takes five points, with one per-point value for each point.
            // MultipleDistance skills list distances, SingleTime skills seconds, and SinglePercent
            // skills fractions such as 0.05.
            player.Skills = new[]
            {
                Skill(SkillType.CoinTypeDistance, "Coins", SkillDescriptionType.MultipleDistance, 0f, 500f, 300f, 1000f, 700f, 400f),
                Skill(SkillType.MagnetDuration, "Magnet", SkillDescriptionType.SingleTime, 5f, 1f, 2f, 3f, 4f, 5f),
                Skill(SkillType.ImmunityDuration, "Boost", SkillDescriptionType.SingleTime, 6f, 1f, 2f, 3f, 4f, 5f),
                Skill(SkillType.PowerUpSpawn, "Spawn", SkillDescriptionType.SinglePercent, 0f, 0.05f, 0.1f, 0.15f, 0.2f, 0.25f),
                Skill(SkillType.PowerPerCoin, "Energy", SkillDescriptionType.SinglePercent, 2f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f),
                Skill(SkillType.ReducedRespawnCost, "Respawn", SkillDescriptionType.SingleAmount, 0f, 1f, 1f, 2f, 2f, 3f),
                Skill(SkillType.ScoreMultiplier, "Score", SkillDescriptionType.SinglePercent, 0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f),
                Skill(SkillType.SlowPercent, "Slow", SkillDescriptionType.SinglePercent, 0.3f, 0.05f, 0.1f, 0.15f, 0.2f, 0.25f)
            };
            // Order matters. Index 4 is Energy, which is made unselectable below.
            player.Powers = new[]
            {
                Power(PowerUpType.Immunity, "Power Boost", 2f, 60f, 1.5f),
                Power(PowerUpType.Magnet, "Power Magnet", 2f, 60f, 1.5f),
                Power(PowerUpType.CurrencyGreater, "Power Gems", 4f, 100f, 1f),
                Power(PowerUpType.Currency, "Power Coins", 0f, 50f, 2f),
                Power(PowerUpType.Energy, "Power Energy", 3f, 80f, 1f),
                Power(PowerUpType.Slow, "Power Slow", 3f, 60f, 1.25f)
            };
            player.Powers[4].IsSelectable = false;
            return player;
        }

        /// <summary>
        /// Keys come from the short key. For example, "Magnet" gives "Skill Magnet Name", "Skill
        /// Magnet Desc" and the icon "skill_magnet". The cost doubles per point, from 100 for the
        /// first to 1600 for the fifth.
        /// </summary>
        private static SkillBinding Skill(SkillType type, string key, SkillDescriptionType description, float baseValue, params float[] values)
        {
            return new SkillBinding
            {
                Type = type, NameKey = "Skill " + key + " Name", IconKey = "skill_" + key.ToLowerInvariant(), DescriptionType = description,
                PerValueDescriptionKey = "Skill " + key + " Desc", Max = 5, BaseValue = baseValue, PerPointValues = values,
                PerPointCost = new[] { 100f, 200f, 400f, 800f, 1600f }
            };
        }

        /// <summary>
        /// Keys come from the enum name. For example, Magnet gives "Power Magnet Name" and the icon
        /// "power_magnet", and CurrencyGreater gives "power_currencygreater".
        /// </summary>
        private static PowerUpBinding Power(PowerUpType type, string sound, float purchaseCost, float boostCost, float effect)
        {
            return new PowerUpBinding
            {
                Type = type, SoundKey = sound, IsSelectable = true, PurchaseCost = purchaseCost, BoostCost = boostCost, Effect = effect,
                NameKey = "Power " + type + " Name", DescKey = "Power " + type + " Desc", IconKey = "power_" + type.ToString().ToLowerInvariant()
            };
        }

        private static LevelController BuildLevel(PlayerController player, CameraRepeater repeater, GameMenuBinding gameMenu,
            PauseMenuBinding pauseMenu, MainMenuBinding mainMenu, GameServicesMenuBinding servicesMenu)
        {
            var level = Go("Level").AddComponent<LevelController>();
            // The player and the level each hold the other.
            player.Level = level;
            level.Player = player;
            level.CameraRepeater = repeater;
            level.EnvironmentLight = Go("Directional Light").AddComponent<Light>();
            level.GameMenuBinding = gameMenu;
            level.PauseMenuBinding = pauseMenu;
            level.MainMenuBinding = mainMenu;
            level.GameServicesBinding = servicesMenu;
            // Speed starts at 10. Hardcore runs allow a higher top speed (28 against 20) and a
            // faster acceleration (0.3 against 0.1).
            level.BaseVelocity = 10f;
            level.MaxVelocityNormal = 20f;
            level.MaxVelocityHardcore = 28f;
            level.AccelerationNormal = 0.1f;
            level.AccelerationHardcore = 0.3f;
            level.VelocityBoost = 30f;
            // In the menu the runner faces back, toward the camera, which looks at his middle.
            level.CameraMenuPosition = new Vector3(0f, 1.25f, -5f);
            level.CameraMenuRotation = Vector3.zero;
            // During play the camera sits higher, at 3 units, and is pitched 15 degrees down.
            level.CameraGamePosition = new Vector3(0f, 3f, -5f);
            level.CameraGameRotation = new Vector3(15f, 0f, 0f);
            // The camera starts in the menu pose, because the game opens on the main menu.
            repeater.Camera.transform.position = level.CameraMenuPosition;

            // Road pieces: 20 units long, points every 2 units; traps hold their death colliders.
            var straight = Road("Straight", 1, Line(20f));
            // A 30-degree bend to the right, 20 units along its arc.
            var curve = Road("Curve", 2, Arc(30f, 20f));
            var gate = Road("Gate", 3, Line(20f));
            // Each trap is a 20-unit straight piece with a trigger at z 10, its middle, on the
            // layer that names its kind of death. The pit's box spans y from -1 to 0.5, and the
            // spikes' box from 0 to 0.5.
            var pit = Trap("Pit", 20, TrapActionType.Jump, "Trap Abyss", new Vector3(0f, -0.25f, 10f), new Vector3(3.6f, 1.5f, 2f));
            var spikes = Trap("Spikes", 21, TrapActionType.Jump, "Trap Bottom Knives", new Vector3(0f, 0.25f, 10f), new Vector3(3.6f, 0.5f, 1f));
            var fire = Trap("Fire Beam", 22, TrapActionType.Slide, "Trap Fire", new Vector3(0f, 2.55f, 10f), new Vector3(3.6f, 1f, 0.5f));
            var bladesLeft = Trap("Blades Left", 23, TrapActionType.Tilt, "Trap Side Knives", new Vector3(-1.075f, 1.2f, 10f), new Vector3(1.45f, 2.4f, 1f));
            // The left blades' box spans x from -1.8 to -0.35, so coins are turned off in the left
            // lane. The right blades mirror this, from 0.35 to 1.8, with the right lane's coins
            // off.
            bladesLeft.LeftLaneCoins = false;
            var bladesRight = Trap("Blades Right", 24, TrapActionType.Tilt, "Trap Side Knives", new Vector3(1.075f, 1.2f, 10f), new Vector3(1.45f, 2.4f, 1f));
            bladesRight.RightLaneCoins = false;
            var door = Door();
            var cross = Crossroads();

            // Index 0 is the torch and index 1 the lamp. The environments below list them in
            // opposite orders.
            level.WallLight = new[] { WallLight("Torch"), WallLight("Lamp") };
            var barrel = Go("Barrel", assets);
            barrel.AddComponent<RotateOnce>();
            barrel.AddComponent<MeshRenderer>();
            var fan = Go("Fan", assets);
            fan.AddComponent<MeshRenderer>();
            var spin = fan.AddComponent<RotateObjects>();
            // The fan's spin is about its z axis, and only its two blades are listed to turn.
            spin.Velocity = new Vector3(0f, 0f, 90f);
            spin.Objects = new[] { Go("Blade A", fan.transform).transform, Go("Blade B", fan.transform).transform };
            var banner = Go("Banner", assets);
            banner.AddComponent<MeshRenderer>();
            GameObject[] roads = { straight.gameObject, curve.gameObject };
            GameObject[] traps = { pit.gameObject, spikes.gameObject, fire.gameObject, bladesLeft.gameObject, bladesRight.gameObject, door.gameObject };
            // Each environment names the other as its next one, and uses the gate piece as the
            // proxy road that leads there.
            level.Environment = new[]
            {
                Env("Dungeon", "Cave", gate, roads, cross, traps, new[] { 0, 1 }, new Color(1f, 0.6f, 0.2f, 1f), new Color(1f, 0.9f, 0.5f, 1f), barrel, fan, banner),
                Env("Cave", "Dungeon", gate, roads, cross, traps, new[] { 1, 0 }, new Color(0.3f, 0.5f, 1f, 1f), new Color(0.4f, 1f, 0.6f, 1f), barrel, fan, banner)
            };

            // Strategies: the tutorial's six segments in TutorialSegmentIndex's order.
            var anyRoad = Go("Any Road", assets).AddComponent<RandomRoadList>();
            // Random lists are segment entries that stand for one of several pieces. Straights and
            // curves, jump traps, any non-tilt trap, and the two blade sides each form a list.
            anyRoad.Roads = new[] { straight, curve };
            var anyJump = Go("Any Jump", assets).AddComponent<RandomTrapList>();
            anyJump.Traps = new[] { pit, spikes };
            var anyTrap = Go("Any Trap", assets).AddComponent<RandomTrapList>();
            anyTrap.Traps = new[] { pit, spikes, fire, door };
            var anyTilt = Go("Any Tilt", assets).AddComponent<RandomTrapList>();
            anyTilt.Traps = new[] { bladesLeft, bladesRight };
            var run = Segment("Run", anyRoad, anyRoad, straight);
            var jumps = Segment("Jumps", straight, anyJump, straight, anyJump, straight);
            var mixed = Segment("Mixed", straight, anyTrap, anyRoad, anyTilt, straight, anyTrap, straight);
            // The start strategy uses only two straights, so the opening road holds no traps.
            level.StartStrategy = Strategy("Start", "Dungeon", PathDifficulty.Easy, 1, 30f, 40f, cross, straight, Segment("Straights", straight, straight));
            // The segment order must match TutorialSegmentIndex: jump, turn, slide, tap, tilt,
            // double tap. Turn and double tap need only straights, because the crossroads and the
            // player supply those actions.
            var tutorial = Strategy("Tutorial", "Dungeon", PathDifficulty.Easy, 1, 30f, 40f, cross, straight,
                Segment("Tutorial Jump", straight, pit, straight, spikes, straight, pit, straight),
                Segment("Tutorial Turn", straight, straight),
                Segment("Tutorial Slide", straight, fire, straight, fire, straight),
                Segment("Tutorial Tap", straight, door, straight, door, straight),
                Segment("Tutorial Tilt", straight, bladesLeft, straight, bladesRight, straight),
                Segment("Tutorial Double Tap", straight, straight));
            tutorial.IsTutorial = true;
            var first = Strategy("First", "Dungeon", PathDifficulty.Easy, 1, 60f, 80f, cross, straight, run);
            first.IsFirst = true;
            // Weight sets a strategy's share of the picks among those that fit the difficulty.
            // Cave Mix is the only one joining all three difficulties.
            level.Strategies = new[]
            {
                tutorial, first,
                Strategy("Dungeon Mix", "Dungeon", PathDifficulty.Easy | PathDifficulty.Normal, 3, 80f, 120f, cross, straight, run, jumps, mixed),
                Strategy("Cave Mix", "Cave", PathDifficulty.Easy | PathDifficulty.Normal | PathDifficulty.Hard, 2, 80f, 120f, cross, straight, run, mixed),
                Strategy("Hard Traps", "Dungeon", PathDifficulty.Hard, 1, 100f, 140f, cross, straight, jumps, mixed)
            };

            // Coin lanes sit 1.2 to each side of the middle, at height 0.9, or 0.5 over slide
            // traps. Runs are 5 to 8 coins long with 8 to 16 units of gap between them. Power-ups
            // come every 40 to 80 units, one prefab for each power-up type.
            level.CoinGenerator = new CoinGenerator
            {
                EmptyDistanceMin = 8f, EmptyDistanceMax = 16f, CountMin = 5, CountMax = 8,
                CoinY = 0.9f, CoinSlideY = 0.5f, CoinLaneOffset = 1.2f,
                PowerUps = PowerUpTypeExt.All.Select(PowerUpPrefab).ToArray(),
                PowerUpY = 1.5f, PowerUpDistanceMin = 40f, PowerUpDistanceMax = 80f,
                SingleCoins = new[] { CoinPrefab("Coin") }, DoubleCoins = new[] { CoinPrefab("Double Coin") }, TripleCoins = new[] { CoinPrefab("Triple Coin") }
            };
            return level;
        }

        /// <summary>
        /// Both environments share the same pieces. They differ in name, next target, light order
        /// and light colours.
        /// </summary>
        private static EnvironmentSetup Env(string name, string next, RoadModel proxy, GameObject[] roads, CrossroadsModel cross, GameObject[] traps,
            int[] lights, Color light1, Color light2, GameObject barrel, GameObject fan, GameObject banner)
        {
            return new EnvironmentSetup
            {
                Name = name, LightIntensity = 1f, Roads = roads, CrossRoads = new[] { cross.gameObject }, Traps = traps,
                WallLightIndexes = lights, LightColors = new[] { light1, light2 },
                RoadDecorations = new[] { barrel, fan }, WallDecorations = new[] { banner },
                Proxies = new[] { new EnvironmentProxy { Target = next, Proxy = proxy } }
            };
        }

        /// <summary>
        /// Every strategy is an enabled road path with one crossroads, and its light offset is 2.5
        /// along the road.
        /// </summary>
        private static StrategySetup Strategy(string name, string environment, PathDifficulty difficulty, int weight, float minLength, float maxLength,
            CrossroadsModel cross, RoadModel enter, params SegmentModel[] segments)
        {
            return new StrategySetup
            {
                Name = name, EnvironmentId = environment, PathType = PathType.Road, Enabled = true, Difficulty = difficulty,
                EnterRoad = enter, Crossroads = new[] { cross }, Weight = weight, MinPathLength = minLength, MaxPathLength = maxLength,
                Segments = segments, LightRoadOffset = 2.5f
            };
        }

        private static SegmentModel Segment(string name, params PathNode[] sequence)
        {
            // Segments are placed under the inactive holder like the pieces they list.
            var segment = Go(name, assets).AddComponent<SegmentModel>();
            segment.Sequence = sequence;
            return segment;
        }

        private static Vector3[] Line(float length)
        {
            // Eleven points a tenth of the length apart. For a length of 20 that is z = 0, 2, 4 …
            // 20.
            return Enumerable.Range(0, 11).Select(i => new Vector3(0f, 0f, length * i / 10f)).ToArray();
        }

        /// <summary>A bend to the right by the given angle, with an arc of the given length.</summary>
        private static Vector3[] Arc(float degrees, float length)
        {
            // The radius is the arc length over the angle in radians. For 30 degrees and 20 units,
            // 20 / 0.5236 ≈ 38.2. Positive x is to the right, and the last point lands near (5.12,
            // 0, 19.1).
            var radius = length / (degrees * Mathf.PI / 180f);
            return Enumerable.Range(0, 11).Select(i =>
            {
                var a = degrees * Mathf.PI / 180f * i / 10f;
                return new Vector3(radius * (1f - Mathf.Cos(a)), 0f, radius * Mathf.Sin(a));
            }).ToArray();
        }

        private static RoadModel Road(string name, int id, Vector3[] points)
        {
            var go = Go(name, assets);
            go.AddComponent<MeshRenderer>();
            var road = go.AddComponent<RoadModel>();
            road.Id = id;
            // Positions and SplinePositions are given the same array.
            road.Positions = points;
            road.SplinePositions = points;
            // Each block is 1 long, 4 wide and 3 high. All three coin lanes are on until a trap
            // turns one off.
            road.BlockLength = 1f;
            road.BlockWidth = 4f;
            road.BlockHeight = 3f;
            road.LeftLaneCoins = road.MiddleLaneCoins = road.RightLaneCoins = true;
            road.LightColor = Color.white;
            road.DirectPlacement = new GameObject[0];
            // The wall decoration points are on the left at z 5 and on the right at z 15, 2.5 out
            // from the middle.
            road.WallDecorations = new[] { Marker(go, "Wall Left", new Vector3(-2.5f, 1.5f, 5f)), Marker(go, "Wall Right", new Vector3(2.5f, 1.5f, 15f)) };
            return road;
        }

        private static RoadModel Trap(string name, int id, TrapActionType action, string layer, Vector3 center, Vector3 size)
        {
            var road = Road(name, id, Line(20f));
            road.TrapAction = action;
            // The death collider is a trigger on its own child, because a layer belongs to one
            // object and the piece itself stays on layer 0.
            Box(Go(name + " Collider", road.transform, LayerMask.NameToLayer(layer)), center, size, true);
            return road;
        }

        /// <summary>A door across the road: tapping it opens the leaves, which block until open.</summary>
        private static RoadModel Door()
        {
            var road = Road("Door", 25, Line(20f));
            road.TrapAction = TrapActionType.Tap;
            // The frame sits at the middle of the piece on the Tap Target layer, and its large
            // trigger receives the tap.
            var go = Go("Door Frame", road.transform, LayerMask.NameToLayer("Tap Target"));
            go.transform.localPosition = new Vector3(0f, 0f, 10f);
            go.AddComponent<AudioSource>().clip = new AudioClip("Door");
            var door = go.AddComponent<DoorDescriptor>();
            door.OpenTime = 0.5f;
            door.TapCollider = Box(go, new Vector3(0f, 1f, 0f), new Vector3(6f, 12f, 2f), true);
            var obstacle = LayerMask.NameToLayer("Trap Forward Obstacle");
            // Each leaf is 1.8 wide, at x = ±0.9, so together they close x from -1.8 to 1.8 and y
            // from 0 to 3. Both leaves are on the forward-obstacle layer.
            door.LeftPart = Go("Door Left", go.transform, obstacle).transform;
            door.LeftPart.localPosition = new Vector3(-0.9f, 0f, 0f);
            door.LeftCollider = Box(door.LeftPart.gameObject, new Vector3(0f, 1.5f, 0f), new Vector3(1.8f, 3f, 0.3f), true);
            door.RightPart = Go("Door Right", go.transform, obstacle).transform;
            door.RightPart.localPosition = new Vector3(0.9f, 0f, 0f);
            door.RightCollider = Box(door.RightPart.gameObject, new Vector3(0f, 1.5f, 0f), new Vector3(1.8f, 3f, 0.3f), true);
            return road;
        }

        /// <summary>A T crossroads: in from the back, out to the left and right.</summary>
        private static CrossroadsModel Crossroads()
        {
            // The runner enters at the origin. The turn window runs from z 3 to z 7. The exits
            // leave 3 units to either side at z 7, and z 8 is the point straight ahead past them.
            var go = Go("Crossroads", assets);
            go.AddComponent<MeshRenderer>();
            var cross = go.AddComponent<CrossroadsModel>();
            cross.Id = 10;
            cross.FirstPoint = Vector3.zero;
            cross.MinPoint = new Vector3(0f, 0f, 3f);
            cross.MaxPoint = new Vector3(0f, 0f, 7f);
            cross.LeftPoint = new Vector3(-3f, 0f, 7f);
            cross.RightPoint = new Vector3(3f, 0f, 7f);
            cross.FallDownPoint = new Vector3(0f, 0f, 8f);
            cross.AllowedDirections = RoadDirection.Both;
            cross.ControlType = CrossroadsControlType.Swipe;
            cross.LeftExitAngle = -90f;
            cross.RightExitAngle = 90f;
            // Marked as baked, since its points are set here by hand.
            cross.Baked = true;
            return cross;
        }

        private static GameObject WallLight(string name)
        {
            var go = Go(name, assets);
            go.AddComponent<Light>();
            var flame = Go("Flame", go.transform);
            // The flame is a billboard inside the light object.
            flame.AddComponent<BillBoard>();
            flame.AddComponent<MeshRenderer>();
            return go;
        }

        private static GameObject CoinPrefab(string name)
        {
            var layer = LayerMask.NameToLayer("Pick Up");
            var go = Go(name, assets, layer);
            var coin = go.AddComponent<CoinModel>();
            // A 0.7 trigger cube on the Pick Up layer, the one layer the magnet's box meets. The
            // kinematic rigidbody lets the coin take part in trigger contacts without physics
            // moving it.
            Box(go, Vector3.zero, new Vector3(0.7f, 0.7f, 0.7f), true);
            go.AddComponent<Rigidbody>().isKinematic = true;
            coin.InnerMesh = Go("Mesh", go.transform, layer);
            coin.InnerMesh.AddComponent<MeshRenderer>();
            coin.Rotate = coin.InnerMesh.AddComponent<Rotate>();
            coin.Rotate.Velocity = new Vector3(0f, 180f, 0f);
            // Separate materials for the coin in the world and for the coin in the interface.
            coin.GameMaterial = new Material("Coin");
            coin.InterfaceMaterial = new Material("Coin Interface");
            return go;
        }

        private static GameObject PowerUpPrefab(PowerUpType type)
        {
            var layer = LayerMask.NameToLayer("Power Up");
            // Named "PowerUp" plus the type. The trigger box is 1 by 2 by 1.
            var go = Go("PowerUp " + type, assets, layer);
            var powerUp = go.AddComponent<PowerUpModel>();
            powerUp.Type = type;
            Box(go, Vector3.zero, new Vector3(1f, 2f, 1f), true);
            go.AddComponent<Rigidbody>().isKinematic = true;
            var icon = Go("Icon", go.transform, layer);
            icon.AddComponent<MeshRenderer>();
            // The icon child moves toward 0.3 above its start and spins on y, while the pickup box
            // stays still.
            var bob = icon.AddComponent<Translate>();
            bob.Velocity = 1f;
            bob.TargetLocalPosition = new Vector3(0f, 0.3f, 0f);
            powerUp.Rotate = icon.AddComponent<Rotate>();
            powerUp.Rotate.Velocity = new Vector3(0f, 90f, 0f);
            return go;
        }

        private static GameObject SkillRowPrefab()
        {
            var row = Go("Skill Row", assets).AddComponent<SkillRowBinding>();
            // Five value sprites, one per skill point, to show how many points are bought.
            row.SpriteValues = Values(row.transform);
            // UIDragScrollView lets a drag that starts on a row scroll the list it sits in.
            row.DragScrollView = row.gameObject.AddComponent<UIDragScrollView>();
            Fill(row, "ButtonPlus: LabelPrice");
            return row.gameObject;
        }

        private static GameObject PowerRowPrefab()
        {
            var row = Go("Power Row", assets).AddComponent<PowerRowBinding>();
            row.SpriteValues = Values(row.transform);
            row.DragScrollView = row.gameObject.AddComponent<UIDragScrollView>();
            row.CurrencyMain = "currency_main";
            row.CurrencyGreater = "currency_greater";
            row.BuyKey = "Buy";
            row.ChargeKey = "Charge";
            // Labels and the currency sprite go under the action button, and the check mark under
            // the select button.
            Fill(row, "ButtonAction: LabelAction LabelPrice SpriteCurrency; ButtonSelect: CheckSelect");
            return row.gameObject;
        }

        private static GameObject[] Values(Transform row)
        {
            // Range(1, 5) gives the names SpriteValue1 to SpriteValue5, each using the sprite
            // "value".
            return Enumerable.Range(1, 5).Select(i => Sprite("SpriteValue" + i, row, "value")).ToArray();
        }

        private static TutorialMenuItemBinding Hint(TutorialMenuBinding menu, TutorialType type, UserMotionType motion, string sprite)
        {
            // Named from the tutorial type and gesture, for example "Hint RoadTurn SwipeLeft". The
            // indicator gets a tween child and starts hidden.
            var indicator = Sprite("Hint " + type + " " + motion, menu.transform, sprite);
            Go("Hint Tween", indicator.transform, indicator.layer).AddComponent<UITweener>();
            indicator.SetActive(false);
            return new TutorialMenuItemBinding { TutorialType = type, MotionType = motion, Indicator = indicator };
        }

        private static GameObject Sprite(string name, Transform parent, string sprite)
        {
            // The sprite takes its parent's layer, so widgets under GUI objects stay on GUI.
            var go = Go(name, parent, parent.gameObject.layer);
            go.AddComponent<UISprite>().spriteName = sprite;
            return go;
        }

        /// <summary>
        /// Gives each empty widget field of a binding a new object named as the field, with the
        /// field's widget on it and a collider on buttons. "Parent: A B" puts A and B under Parent;
        /// the rest go under the binding.
        /// </summary>
        private static void Fill(MonoBehaviour binding, string layout)
        {
            // Maps each child name to its parent's name. A later group naming the same child
            // replaces the earlier parent. Every group must contain a colon, since the names after
            // it are read from parts[1].
            var parents = new Dictionary<string, string>();
            foreach (var group in layout.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = group.Split(':');
                foreach (var child in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)) parents[child] = parts[0].Trim();
            }

            var made = new Dictionary<string, GameObject>();
            Func<string, GameObject> make = null;
            // Builds the parent chain first and memoises every object, so a name shared by several
            // fields or children is made only once. A name the layout lists as no one's child goes
            // under the binding. Layout names that are not fields are made only when they are a
            // field's parent.
            make = name =>
            {
                GameObject go;
                if (made.TryGetValue(name, out go)) return go;
                string parent;
                go = Go(name, parents.TryGetValue(name, out parent) ? make(parent).transform : binding.transform, binding.gameObject.layer);
                // Buttons get a collider so NGUI can hit them and Program's Click counts them as
                // enabled.
                if (name.StartsWith("Button")) go.AddComponent<BoxCollider>();
                return made[name] = go;
            };
            foreach (var field in binding.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Fields already holding a value are kept, which is why Build sets prefab fields
                // before calling Fill.
                if (field.GetValue(binding) != null) continue;
                // A GameObject field gets the object and a Transform field its transform. Any
                // other component type is added to the object, so a UILabel field gets a new
                // label. Fields of other types, such as strings, floats or arrays, are left alone.
                if (field.FieldType == typeof(GameObject)) field.SetValue(binding, make(field.Name));
                else if (field.FieldType == typeof(Transform)) field.SetValue(binding, make(field.Name).transform);
                else if (typeof(Component).IsAssignableFrom(field.FieldType)) field.SetValue(binding, make(field.Name).AddComponent(field.FieldType));
            }
        }

        private static Transform Marker(GameObject parent, string name, Vector3 localPosition)
        {
            var marker = Go(name, parent.transform);
            marker.transform.localPosition = localPosition;
            return marker.transform;
        }

        /// <summary>
        /// Returns the collider so the door can keep its tap and leaf colliders.
        /// </summary>
        private static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
        {
            var box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        private static GameObject Go(string name, Transform parent = null, int layer = 0)
        {
            var go = new GameObject(name);
            // Sets the layer of this object only. Children keep their own, so callers pass the
            // layer to each Go.
            go.layer = layer;
            if (parent != null) go.transform.parent = parent;
            return go;
        }
    }
}
