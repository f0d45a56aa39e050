/*
 * Drives the menus and services end to end through a separate host process and checks what it
 * prints, shows and saves. It then tests a few scene components in this process. Launch starts
 * from a profile with every tutorial completed, and the test's own edit is applied afterwards. The
 * helpers split one screen section into its "; "-separated entries so a test can look for them or
 * count them. RunToGameOver ends a run on the game-over panel and returns the distance it reports;
 * the Facebook and interstitial tests build on it. The in-process class shares the engine's static
 * state, so its collection turns off parallel runs, and each test restores the time scale and
 * switches off the roots it made.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Level;
using GameModel;
using GameSerializer;
using UnityEngine;
using Xunit;
using Screen = UnityEngine.Screen;

namespace Tests
{
    /// <summary>Skills, powers, scores, rate, games service, Facebook, profile, ads and the FpsCounter, through the host.</summary>
    public class MenuJobTests
    {
        /// <summary>
        /// Prefix of the output lines the host prints for calls on the Android interstitial object;
        /// the interstitial test appends method names such as show() to it.
        /// </summary>
        private const string Ad = "Android: com.google.android.gms.ads.InterstitialAd.";

        // Launches on a saved profile past the first launch, tutorials done, edited.
        private static HostProcess Launch(Action<PlayerModel> edit = null)
        {
            return HostProcess.Launch(model =>
            {
                foreach (var t in TutorialTypeExt.All) model.CompletedTutorials[t] = true;
                // The edit runs after the tutorial flags are set, so it can override any of them;
                // with a null edit the profile keeps exactly what the loop set.
                if (edit != null) edit(model);
            });
        }

        /// <summary>
        /// Every row gets version code 1, and game ids count from 1 in argument order. Scores(50f,
        /// 300f, 120f) gives rows 1:50, 2:300 and 3:120, which the repair test expects trimmed to
        /// the best two.
        /// </summary>
        private static ScoreData Scores(params float[] scores)
        {
            var data = new ScoreData();
            for (var i = 0; i < scores.Length; i++) data.Rows.Add(new ScoreRow { GameVersionCode = 1, GameId = i + 1, Score = scores[i] });
            return data;
        }

        /// <summary>
        /// The host's Show result maps section names such as "labels", "sprites", "panels" and
        /// "run" to one string, whose entries look like "LabelPrice=100"; a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        private static string[] Items(Dictionary<string, string> screen, string key)
        {
            return screen[key].Split(new[] { "; " }, StringSplitOptions.None);
        }

        /// <summary>
        /// Assert.Contains on the split array needs an exact entry, so each item must carry both
        /// its name and its value; partial text never matches.
        /// </summary>
        private static void Shows(Dictionary<string, string> screen, string key, params string[] items)
        {
            foreach (var item in items) Assert.Contains(item, Items(screen, key));
        }

        /// <summary>
        /// Counting by prefix lets a test check repeated rows, such as the eight "LabelPrice=100"
        /// labels on the skills panel.
        /// </summary>
        private static int Count(Dictionary<string, string> screen, string key, string prefix)
        {
            return Items(screen, key).Count(i => i.StartsWith(prefix));
        }

        // Dies at the first crossroads (distance 27) or, after a paid respawn, past 100.
        private static float RunToGameOver(HostProcess host, bool respawn)
        {
            host.Send("tap 360 640", "frames 400");
            // The respawn click continues the run from the game-over panel; the 900 frames are all
            // the time the revived run gets before the panel is checked again.
            if (respawn) host.Send("click ButtonGameOverRespawn", "frames 900");
            var screen = host.Show();
            Assert.Contains("Game Menu/PanelGameOver", screen["panels"]);
            // Parsing with the invariant culture reads the decimal point the same on every
            // machine. If the pattern fails, Value is empty and Parse throws FormatException.
            return float.Parse(Regex.Match(screen["run"], @"distance=([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void SkillPlusBuysALevelWithMainCurrencyUntilTooPoor()
        {
            using var host = Launch();
            host.Send("click ButtonSkills");
            var screen = host.Show();
            Assert.Contains("Main Menu/PanelSkills", screen["panels"]);
            // A row describes what its plus button buys: the next level's value.
            Shows(screen, "labels", "LabelSkillsCurrency=250", "LabelDesc=Next: double coins from 500 m", "LabelName=Magnet",
                "LabelDesc=Magnet lasts 1 s longer");
            // Eight rows start at price 100. The level-five test below counts only seven prices,
            // because a maxed row shows none.
            Assert.Equal(8, Count(screen, "labels", "LabelPrice=100"));
            Shows(screen, "sprites", "SpriteIcon=skill_coins 0", "SpriteIcon=skill_magnet");

            // The first plus button is the double-coins row: its first level costs 100 of the
            // starting 250, leaving 150, and the row's price moves to 200.
            host.Send("click ButtonPlus");
            screen = host.Show();
            Shows(screen, "labels", "LabelSkillsCurrency=150", "LabelPrice=200");
            // The description now describes level two, so the threshold drops from 500 m to 300 m.
            Shows(screen, "labels", "LabelDesc=Next: double coins from 300 m");
            Shows(screen, "sprites", "SpriteValue1=value", "SpriteIcon=skill_coins 1");
            // This second purchase would cost 200 against 150 held, so nothing changes. The
            // trailing space in "currency=150 " stops a value such as 1500 from matching.
            host.Send("click ButtonPlus");
            Assert.Contains("currency=150 ", host.Show()["run"]);

            host.Send("click ButtonSkillsBack");
            Assert.Contains("Main Menu/Panel", host.Show()["panels"]);
            // The save is read only after leaving the panel, and it must already hold level 1 and
            // the 150 coins.
            var save = host.ReadSave();
            Assert.Equal(1, save.Skills[SkillType.CoinTypeDistance]);
            Assert.Equal(150, save.CurrencyMain);
        }

        [Fact]
        public void SkillStopsAtLevelFive()
        {
            // Level 4 with 2000 coins: buying level five costs 1600, which leaves the 400 asserted
            // below.
            using var host = Launch(m => { m.CurrencyMain = 2000; m.Skills[SkillType.CoinTypeDistance] = 4; });
            host.Send("click ButtonSkills", "click ButtonPlus");
            var screen = host.Show();
            Shows(screen, "labels", "LabelSkillsCurrency=400");
            Assert.Contains(Items(screen, "labels"), l => l.StartsWith("LabelDesc=Triple coins from "));
            // With this row at the top level, its price label is gone, leaving seven of eight.
            Assert.Equal(7, Count(screen, "labels", "LabelPrice="));
            // One SpriteValue mark per level reached, as SpriteValue1 appeared after the first
            // level in the test above.
            Assert.Equal(5, Count(screen, "sprites", "SpriteValue"));
        }

        [Fact]
        public void PowerIsBoughtWithGemsChargedWithCoinsAndSelected()
        {
            using var host = Launch();
            host.Send("click ButtonPowers");
            var screen = host.Show();
            Assert.Contains("Main Menu/PanelPowers", screen["panels"]);
            // Four rows offer Buy; the currency power, already owned in a fresh profile, is the
            // selected one shown in the icon.
            Assert.Equal(4, Count(screen, "labels", "LabelAction=Buy"));
            Shows(screen, "sprites", "PowerIcon Currency=icon_Currency");

            // The first action buys that row's power with gems, 5 down to 3, so it costs 2; its
            // charge price then reads 60 coins.
            host.Send("click ButtonAction");
            screen = host.Show();
            Shows(screen, "labels", "LabelPowersCurrencyGreater=3", "LabelPrice=60");
            // Two rows now charge instead of buy: the new power and the coin-shower power already
            // owned.
            Assert.Equal(2, Count(screen, "labels", "LabelAction=Charge"));
            Assert.Equal(2, Count(screen, "sprites", "SpriteCurrency=currency_main"));

            // Select makes Immunity the active power, and the charge takes 60 of 250 coins,
            // leaving 190.
            host.Send("click ButtonSelect", "click ButtonAction");
            screen = host.Show();
            Shows(screen, "labels", "LabelPowersCurrencyMain=190");
            Shows(screen, "sprites", "PowerIcon Immunity=icon_Immunity", "SpriteValue1=value");
            // Only one PowerIcon is shown, so selecting Immunity replaced the currency icon rather
            // than adding to it.
            Assert.Equal(1, Count(screen, "sprites", "PowerIcon"));

            host.Send("click ButtonPowersBack");
            Assert.Contains("Main Menu/Panel", host.Show()["panels"]);
            var save = host.ReadSave();
            Assert.True(save.PurchasedPowerUp[PowerUpType.Immunity]);
            Assert.Equal(1, save.PowerUpCharges[PowerUpType.Immunity]);
            Assert.Equal(PowerUpType.Immunity, save.SelectedPowerUp);
            Assert.Equal(new[] { 190, 3 }, new[] { save.CurrencyMain, save.CurrencyGreater });
        }

        [Theory]
        [InlineData(250, 1, 1)] // buying Boost costs 2 gems
        [InlineData(40, 5, 4)] // a coin-shower charge costs 50 coins
        public void PowerActionTooPoorChangesNothing(int main, int greater, int row)
        {
            using var host = Launch(m => { m.CurrencyMain = main; m.CurrencyGreater = greater; });
            host.Send("click ButtonPowers");
            // The labels are captured before the click so that an unchanged list proves nothing
            // was bought or charged.
            var before = Items(host.Show(), "labels");
            host.Send("click ButtonAction " + row);
            var screen = host.Show();
            Assert.Equal(before, Items(screen, "labels"));
            // Both currencies are checked in the run line, so a refused action must leave the
            // coins and the gems unchanged.
            Assert.Contains("currency=" + main + " greater=" + greater, screen["run"]);
        }

        [Fact]
        public void PowerChargesStopAtFive()
        {
            // Four charges and 500 coins: one more charge at 50 coins leaves 450 and fills the
            // row.
            using var host = Launch(m => { m.CurrencyMain = 500; m.PowerUpCharges[PowerUpType.Currency] = 4; });
            host.Send("click ButtonPowers", "click ButtonAction 4");
            var screen = host.Show();
            Shows(screen, "labels", "LabelPowersCurrencyMain=450");
            // Five action labels drop to four: the full row loses its action.
            Assert.Equal(4, Count(screen, "labels", "LabelAction="));
            Assert.Equal(5, Count(screen, "sprites", "SpriteValue"));
        }

        [Fact]
        public void ScoresShowTheSavedTablesAndBackReturns()
        {
            using var host = Launch(m =>
            {
                m.PointsScore = Scores(1234.9f);
                m.DistanceScore = Scores(987.6f);
                m.PureScore = Scores(555f);
                m.HardcoreScore = Scores(42f);
                m.LifetimeDistance = 1234567.8;
            });
            host.Send("click ButtonScores");
            var screen = host.Show();
            Assert.Contains("Main Menu/PanelScores", screen["panels"]);
            // The total comes from the points table: 1234.9 shows as "1 234", cut rather than
            // rounded and grouped by spaces. Lifetime 1234567.8 likewise shows as "1 234 567".
            Shows(screen, "labels", "LabelScoreTotal=1 234 @", "LabelScoreDistance=987", "LabelScorePureDistance=555",
                "LabelScoreLifetime=1 234 567", "LabelScoreHardcore=42");
            host.Send("click ButtonScoresBack");
            // Back must return the game to its main menu state, as the run line reports.
            Assert.Contains("state=MainMenuLevelState", host.Show()["run"]);
        }

        [Fact]
        public void RateSavesTheVoteAndOpensTheStorePage()
        {
            using var host = Launch();
            Assert.False(host.ReadSave().Social.CastedVote);
            Assert.Contains("Application.OpenURL market://details?id=com.RalmeNo.Raider", host.Send("click ButtonRate"));
            var social = host.ReadSave().Social;
            // One click sets both flags: the vote is cast, and the prompt is disabled.
            Assert.True(social.CastedVote && social.DisabledVote);
        }

        [Fact]
        public void GamesServiceLoginReportsScoresAndAchievementsThenLogsOut()
        {
            using var host = Launch(m =>
            {
                m.DistanceScore = Scores(12500f);
                m.PureScore = Scores(12000f);
                m.HardcoreScore = Scores(300f);
                m.CurrencyMainLifetime = 50000;
                m.LifetimeDistance = 250000.5;
                foreach (var t in new[] { PowerUpType.Immunity, PowerUpType.Magnet, PowerUpType.Slow }) m.PurchasedPowerUp[t] = true;
            });
            // While signed out, the button's first click starts the connection; scores go out only
            // once "signin ok" completes it.
            Assert.Contains("GameServicesController.connectUser()", host.Send("click ButtonGooglePlus"));
            var output = host.Send("signin ok");
            // The lifetime distance of 250000.5 is reported as 250000: scores are sent as whole
            // numbers.
            foreach (var score in new[] { "DISTANCE_RECORD_ID, 12500", "PURE_DISTANCE_RECORD_ID, 12000", "HARDCORE_CONFIGURATION_ID, 300", "COINS_COLLECTED_ID, 50000", "DISTANCE_COLLECTED_ID, 250000" })
                Assert.Contains("saveScore(YOUR_LEADERBOARD_" + score + ")", output);
            foreach (var id in new[] { "POWER_GAL", "LIGHT_RUNNING", "SPORTSMAN", "BIKE_MAN", "CURIOUS_APE", "STINGY_GUY" })
                Assert.Contains("unlockAchievement(YOUR_ACHIEVEMENT_" + id + "_ID)", output);
            // LIGHT_FOOT stays unreported at a pure distance of 12000; the rule tests see it
            // unlocked at 15000.
            Assert.DoesNotContain("LIGHT_FOOT", output);
            var social = host.ReadSave().Social;
            Assert.True(social.AllPowersUnlocked);
            // The social data records the levels just reported: pure 12000, lifetime distance
            // 250000 and coins 50000.
            Assert.Equal(new[] { 12000, 250000, 50000 }, new[] { social.PureDistanceUnlocked, social.LifetimeDistanceUnlocked, social.LifetimeCoinsUnlocked });

            // A click while signed in disconnects instead of connecting again.
            Assert.Contains("GameServicesController.disconnectUser()", host.Send("click ButtonGooglePlus"));
        }

        [Fact]
        public void GamesServiceSignInPendingBlocksLoginsAndAFailureAllowsAnotherTry()
        {
            using var host = Launch();
            host.Send("click ButtonGooglePlus");
            // While the sign-in is pending, the button is hidden and a Facebook login click does
            // nothing.
            Assert.True(host.Missing("ButtonGooglePlus"));
            Assert.DoesNotContain("FB.Login", host.Send("click ButtonLogin"));
            // A failed sign-in reports nothing and brings the button back, so a new connect can
            // start.
            Assert.DoesNotContain("saveScore", host.Send("signin fail"));
            Assert.Contains("GameServicesController.connectUser()", host.Send("click ButtonGooglePlus"));
        }

        [Theory]
        [InlineData("ButtonLeaderboards", "showLeaderboards")]
        [InlineData("ButtonAchievements", "showAchievements")]
        public void GamesServiceScreenSignsInFirstWhenSignedOut(string button, string call)
        {
            using var host = Launch();
            var output = host.Send("click " + button);
            Assert.Contains("GameServicesController.connectUser()", output);
            // A signed-out click only connects. After sign-in, the same click opens the screen.
            Assert.DoesNotContain(call, output);
            host.Send("signin ok");
            Assert.Contains("GameServicesController." + call + "()", host.Send("click " + button));
        }

        [Fact]
        public void FacebookLoginFetchesFirstNameAndIsRememberedUntilLogout()
        {
            using var host = Launch();
            var output = host.Send("click ButtonLogin");
            Assert.Contains("FB.Login basic_info,publish_actions", output);
            // Login asks for those permissions, then fetches the first name; the profile stores
            // the auto-login flag.
            Assert.Contains("FB.API GET /me?fields=first_name", output);
            Assert.Contains("Response from Facebook: {\"first_name\":\"Alex\"", output);
            Assert.True(host.ReadSave().Social.FacebookAutoLogin);

            // A click while logged in logs out and clears the flag, so the next launch will not
            // log in by itself.
            Assert.Contains("FB.Logout", host.Send("click ButtonLogin"));
            Assert.False(host.ReadSave().Social.FacebookAutoLogin);
        }

        [Fact]
        public void FacebookAutoLoginStartsFiveSecondsAfterLaunch()
        {
            using var host = Launch(m => m.Social.FacebookAutoLogin = true);
            // Right after launch there is no login yet, and the button is hidden while one is due.
            Assert.DoesNotContain("FB.Login", host.Output);
            Assert.True(host.Missing("ButtonLogin"));
            // 300 frames are five seconds at the 60 FPS the counter test shows.
            Assert.Contains("FB.Login basic_info,publish_actions", host.Send("frames 300"));
        }

        [Theory]
        [InlineData(true, true, true)]
        [InlineData(true, false, false)] // score 27, under 100
        [InlineData(false, true, false)] // not logged in
        public void FacebookScoreIsPostedAfterTheGame(bool login, bool respawn, bool posted)
        {
            using var host = Launch();
            if (login) host.Send("click ButtonLogin");
            // The score compared is the distance cut to a whole number. A run that ends at the
            // first crossroads scores 27, below the 100 needed to post.
            var score = (int) RunToGameOver(host, respawn);
            var output = host.Send("click ButtonGameOverQuit");
            Assert.Equal(posted, output.Contains("FB.API POST /me/scores score=" + score + "&access_token="));
            // The second check makes sure no other POST call went out, such as a post without a
            // score.
            Assert.Equal(posted, output.Contains("FB.API POST"));
        }

        [Fact]
        public void ProfileIsLoadedRepairedAndTrimmed()
        {
            // Nulled tables, three distance rows and an empty purchase map all have to be repaired
            // on load.
            using var host = Launch(m =>
            {
                m.Social = null;
                m.PureScore = null;
                m.DistanceScore = Scores(50f, 300f, 120f);
                m.PurchasedPowerUp.Clear();
                m.CurrencyMain = 777;
            });
            // The run line shows the edited 777 coins, so the broken profile was repaired and kept
            // rather than replaced by a fresh one.
            Assert.Contains("currency=777 ", host.Show()["run"]);
            var save = host.ReadSave();
            Assert.NotNull(save.Social);
            Assert.NotNull(save.PureScore);
            // The lowest of three rows, 50, is dropped, and the rest stay best-first: 300 then
            // 120.
            Assert.Equal(new[] { 300f, 120f }, save.DistanceScore.Rows.Select(r => r.Score));
            // The purchase map is refilled with one entry per power type, with the currency power
            // owned.
            Assert.Equal(PowerUpTypeExt.All.Length, save.PurchasedPowerUp.Count);
            Assert.True(save.PurchasedPowerUp[PowerUpType.Currency]);
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)] // another process holds the file while the game reads it
        public void MissingOrUnreadableProfileGivesAFreshOne(bool unreadable, bool locked)
        {
            var path = HostProcess.NewDataPath();
            Directory.CreateDirectory(path);
            var file = Path.Combine(path, "thief.data");
            // A few bytes that the serializer cannot read back as a profile.
            if (unreadable) File.WriteAllBytes(file, new byte[] { 0xFF, 0xFF, 0xFF, 0x0F, 0x42 });
            // FileShare.None keeps the game's own open from succeeding while this handle lives.
            var hold = locked ? File.Open(file, FileMode.Open, FileAccess.Read, FileShare.None) : null;
            using var host = new HostProcess(path);
            // The empty Send lets the host start and try the read while the lock is still held;
            // the lock is released only after that.
            host.Send();
            hold?.Dispose();
            host.Send("frames 120");
            // A missing file logs no error. The locked case fails at opening and the garbage case
            // fails at deserializing.
            Assert.Equal(unreadable, host.Output.Contains(locked ? "Error: Can't open" : "Error: Can't deserialize"));
            var screen = host.Show();
            // Every case ends on a fresh profile: the first-launch games service panel, with 250
            // coins and 5 gems, also written to the save.
            Assert.Contains("Game Services Menu/Panel", screen["panels"]);
            Assert.Contains("currency=250 greater=5", screen["run"]);
            Assert.Equal(250, host.ReadSave().CurrencyMain);
        }

        [Theory]
        [InlineData(6, "ButtonGameOverQuit", false, 7)]
        [InlineData(7, "ButtonGameOverQuit", true, 8)]
        [InlineData(7, "ButtonGameOverReplay", false, 7)] // Replay only counts
        public void InterstitialIsLoadedAtStartAndShownOnceSevenEndsAreCounted(int rotation, string button, bool shown, int after)
        {
            // The counter starts at 6 or 7. Quit adds one and shows the ad only from 7, while
            // Replay leaves the counter alone: 6→7 unseen, 7→8 shown, 7→7 unseen.
            using var host = Launch(m => m.InterstitialRotation = rotation);
            Assert.Contains(Ad + "setAdUnitId(YOUR_AD_UNIT_ID)", host.Output);
            Assert.Contains(Ad + "loadAd(", host.Output);
            RunToGameOver(host, false);
            Assert.Equal(shown, host.Send("click " + button).Contains(Ad + "show()"));
            host.Send("back", "frames 2");
            Assert.Equal(after, host.ReadSave().InterstitialRotation);
        }

        [Fact]
        public void FpsCounterShowsFpsAndVelocity()
        {
            using var host = Launch();
            // On the menu the counter shows 60 FPS and a velocity of 0.00, with two decimals.
            Shows(host.Show(), "labels", "LabelFps=FPS: 60", "LabelVelocity=Velocity: 0.00");
            host.Send("tap 360 640", "frames 120");
            // 120 frames after the start tap, the velocity reads 10 and a fraction.
            Assert.Contains(Items(host.Show(), "labels"), l => l.StartsWith("LabelVelocity=Velocity: 10."));
        }
    }

    /// <summary>
    /// The in-process tests join this collection so that no other test changes the shared engine
    /// statics while they run.
    /// </summary>
    [CollectionDefinition("Menu in-process", DisableParallelization = true)]
    public class MenuInProcessCollection
    {
    }

    /// <summary>
    /// The scene components whose effect the host doesn't print: the components on objects of
    /// their own in this process. The engine stand-in is one static world, so these run alone;
    /// their objects are switched off and the statics they touch put back afterwards.
    /// </summary>
    [Collection("Menu in-process")]
    public class MenuInProcessTests : IDisposable
    {
        /// <summary>
        /// Only root objects are tracked, because switching a root off also switches off the
        /// children under it.
        /// </summary>
        private readonly List<GameObject> made = new List<GameObject>();
        /// <summary>
        /// Captured at construction, before the constructor forces 1, so Dispose can put the
        /// earlier scale back.
        /// </summary>
        private readonly float timeScale = Time.timeScale;

        public MenuInProcessTests()
        {
            // A scale of 1 makes one frame one unit of game time, so the angles and heights below
            // can be worked out per frame.
            Time.timeScale = 1f;
        }

        public void Dispose()
        {
            foreach (var go in made) go.SetActive(false);
            Time.timeScale = timeScale;
        }

        // A root starts inactive, so its components wake only once their fields are set.
        private GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
        {
            var go = new GameObject("Menu test " + name);
            // Children are parented and inherit their root's inactive state; only roots are listed
            // and switched off here.
            if (parent == null) made.Add(go);
            if (parent == null) go.SetActive(false);
            else go.transform.parent = parent;
            // Position is set after parenting, so it is a world position placed under the parent.
            go.transform.position = position;
            return go;
        }

        [Fact]
        public void DecorationsSpinBobFaceTheCameraAndScreenshotHelperSwitchesOff()
        {
            var go = Make("Decorations");
            // 90 degrees a second about y: after 30 frames of 1/60 s, the root has turned 45
            // degrees.
            go.AddComponent<Rotate>().Velocity = new Vector3(0f, 90f, 0f);
            var fan = go.AddComponent<RotateObjects>();
            // 180 degrees a second: the blade turns 90 degrees in the same 30 frames.
            fan.Velocity = new Vector3(0f, 0f, 180f);
            fan.Objects = new[] { Make("Blade", go.transform).transform };
            var bob = Make("Bob", go.transform).AddComponent<Translate>();
            bob.Velocity = 1f;
            // Translate moves the bob between its start and 0.3 up at speed 1.
            bob.TargetLocalPosition = new Vector3(0f, 0.3f, 0f);
            var camera = Make("Camera", go.transform).AddComponent<Camera>();
            var flame = Make("Flame", null, new Vector3(3f, 1f, 7f));
            flame.AddComponent<BillBoard>().Camera = camera;
            var barrel = Make("Barrel");
            barrel.AddComponent<RotateOnce>();
            var screenshot = go.AddComponent<ScreenshotHelper>();
            // Roots are activated only now, so each component wakes with its fields already set.
            foreach (var root in new[] { go, flame, barrel }) root.SetActive(true);
            // After one frame the screenshot helper has switched itself off.
            Engine.Frame();
            Assert.False(screenshot.enabled);
            var yaw = barrel.transform.localEulerAngles.y;
            // The barrel's one-off turn is about y alone and lands on a whole degree.
            Assert.True(Math.Abs(yaw - Mathf.Round(yaw)) < 0.01f && Quaternion.Angle(Quaternion.Euler(0f, yaw, 0f), barrel.transform.localRotation) < 0.01f);
            // Both start rotations are taken after the first frame, so the 30-frame angles measure
            // only the frames in the loop.
            Quaternion start = go.transform.rotation, blade = fan.Objects[0].localRotation;
            var first = bob.transform.localPosition;
            var heights = new List<float>();
            for (var i = 0; i < 600; i++)
            {
                Engine.Frame();
                heights.Add(bob.transform.localPosition.y);
                if (i == 29) Assert.Equal(45f, Quaternion.Angle(start, go.transform.rotation), 1);
                if (i == 29) Assert.Equal(90f, Quaternion.Angle(blade, fan.Objects[0].localRotation), 1);
            }
            // The billboard faces the same way as the camera, within 0.1 degree.
            Assert.True(Vector3.Angle(camera.transform.forward, flame.transform.forward) < 0.1f);
            Assert.All(heights, y => Assert.InRange(y, 0f, 0.3f));
            // The bob covers its whole 0 to 0.3 range and never leaves it. After the 600 frames it
            // is back where it was after the first frame.
            Assert.True(heights.Max() > 0.29f && heights.Min() < 0.01f);
            Assert.True(Vector3.Distance(first, bob.transform.localPosition) < 0.001f);
        }

        [Fact]
        public void AdjustHeightAndUIViewportFitTheScreen()
        {
            // Kept so that finally can restore the resolution whatever the asserts do.
            int width = Screen.width, height = Screen.height;
            try
            {
                Screen.SetResolution(720, 1280, true);
                var uiRoot = Make("UI Root");
                var root = uiRoot.AddComponent<UIRoot>();
                // Target width 480 on a 720 by 1280 screen gives 480 × 1280 / 720 = 853.33, stored
                // as 853.
                uiRoot.AddComponent<AdjustHeight>().TargetWidth = 480;
                var source = Make("Viewport Source").AddComponent<Camera>();
                var go = Make("Minimap");
                var minimap = go.AddComponent<Camera>();
                var viewport = go.AddComponent<UIViewport>();
                viewport.sourceCamera = source;
                // The corners sit at viewport points 0.25 and 0.75 of the source camera, 5 units
                // deep, so the minimap rect must come out at 0.25, 0.25 with size 0.5 by 0.5.
                viewport.topLeft = Make("Top Left", go.transform, source.ViewportToWorldPoint(new Vector3(0.25f, 0.75f, 5f))).transform;
                viewport.bottomRight = Make("Bottom Right", go.transform, source.ViewportToWorldPoint(new Vector3(0.75f, 0.25f, 5f))).transform;
                foreach (var r in new[] { uiRoot, source.gameObject, go }) r.SetActive(true);
                Engine.Frames(2);
                Assert.Equal(853, root.manualHeight);
                var rect = minimap.rect;
                // Values are rounded to three places, because the rect goes through world
                // positions and back.
                Assert.Equal(new[] { 0.25, 0.25, 0.5, 0.5, 0.5 }, new[] { rect.x, rect.y, rect.width, rect.height, minimap.orthographicSize }.Select(v => Math.Round(v, 3)));
                Screen.SetResolution(1280, 720, true);
                Engine.Frame();
                // In landscape the same ratio would give 480 × 720 / 1280 = 270, but the expected
                // height is 480.
                Assert.Equal(480, root.manualHeight);
            }
            finally
            {
                Screen.SetResolution(width, height, true);
            }
        }

        [Fact]
        public void DoorOpensOnceThenItsLeavesStopBlocking()
        {
            var go = Make("Door");
            var audio = go.AddComponent<AudioSource>();
            var door = go.AddComponent<DoorDescriptor>();
            door.OpenTime = 0.5f;
            door.TapCollider = go.AddComponent<BoxCollider>();
            door.LeftPart = Make("Left", go.transform).transform;
            door.LeftCollider = door.LeftPart.gameObject.AddComponent<BoxCollider>();
            door.RightPart = Make("Right", go.transform).transform;
            door.RightCollider = door.RightPart.gameObject.AddComponent<BoxCollider>();
            go.SetActive(true);
            // Activate comes before Open.
            door.Activate();
            door.Open();
            // Opening switches off the tap collider at once, while both leaf colliders keep
            // blocking.
            Assert.False(door.TapCollider.enabled);
            Assert.True(door.LeftCollider.enabled && door.RightCollider.enabled);
            // The sound plays only when the in-process profile has sound on.
            Assert.Equal(SerializationHelper.PlayerModel.SoundOn, audio.isPlaying);
            // 15 frames are a quarter second, half of the 0.5 s OpenTime.
            Engine.Frames(15);
            door.Open(); // a second call does not restart the opening
            // 31 frames in all pass the 30 frames of OpenTime, so the leaves are fully open.
            Engine.Frames(16);
            Assert.False(door.LeftCollider.enabled || door.RightCollider.enabled);
            // The left leaf ends at 270 degrees, which is −90, and the right at 90.
            Assert.Equal(270f, door.LeftPart.localEulerAngles.y, 1);
            Assert.Equal(90f, door.RightPart.localEulerAngles.y, 1);
        }
    }
}
