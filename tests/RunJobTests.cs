using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GameModel;
using Xunit;
using S = System.Collections.Generic.Dictionary<string, string>;
using T = GameModel.TutorialType;

namespace Tests
{
    /// <summary>Start-up, sign-in, menu, runs, moves, deaths, game over, pause, settings, tutorial and sounds, played through the host.</summary>
    public class RunJobTests
    {
        private static readonly T[] Steps = { T.RoadJump, T.RoadTurn, T.RoadSlide, T.RoadTap, T.RoadTilt, T.RoadDoubleTap };

        // The tutorial segments' moves, by the distance to the crossroads ahead (their traps lie 113, 73 and 33 before it).
        private static readonly Dictionary<string, (float At, string Command)[]> Moves = new Dictionary<string, (float, string)[]>
        {
            ["Jump"] = new[] { (119f, "swipe up"), (79f, "swipe up"), (39f, "swipe up") },
            ["Slide"] = new[] { (79f, "swipe down"), (39f, "swipe down") },
            ["Tap"] = new[] { (85f, "tap 360 640"), (45f, "tap 360 640") },
            ["Tilt"] = new[] { (86f, "tilt 1"), (68f, "tilt -1"), (28f, "tilt 0") }
        };

        /// <summary>A host at the main menu: a fresh profile (sign-in declined) or one the seed sets up.</summary>
        private static HostProcess Menu(Action<PlayerModel> seed = null, string locale = null)
        {
            if (seed != null) return HostProcess.Launch(seed, locale);
            var host = new HostProcess(null, locale);
            host.Send("frames 120", "click ButtonNo");
            return host;
        }

        /// <summary>A host on a run just started, by default with the tutorial done.</summary>
        private static HostProcess Run(Action<PlayerModel> seed = null, string locale = null)
        {
            var host = Menu(seed ?? From(T.None), locale);
            host.Send("tap 360 640");
            return host;
        }

        /// <summary>Runs into the first crossroads (at 27) and dies there.</summary>
        private static S Crash(HostProcess host) => Play(host, Over, skip: "Turn");

        /// <summary>Tutorial steps before the given one done (all for None).</summary>
        private static Action<PlayerModel> From(T step, Action<PlayerModel> more = null) => m =>
        {
            foreach (var t in Steps.TakeWhile(t => t != step)) m.CompletedTutorials[t] = true;
            more?.Invoke(m);
        };

        private static S Do(HostProcess host, params string[] commands) => Screen(host.Send(commands));

        private static S Screen(string output) => HostProcess.Screen(output);

        private static string State(S s) => Regex.Match(s["run"], "state=(\\w+)").Groups[1].Value;

        private static float Num(S s, string key)
        {
            var m = Regex.Match(s["run"] + " " + s.GetValueOrDefault("crossroads"), key + "[= ]([-\\d.]+)");
            return m.Success ? float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : float.NaN;
        }

        private static bool Over(S s) => State(s) == "GameOverLevelState";

        private static bool Running(S s) => State(s).StartsWith("Road") || State(s).StartsWith("Crossroads");

        /// <summary>
        /// Plays 5 frames a step until `until` holds: turns at crossroads; in the tutorial (no distance)
        /// makes each segment's moves, its kind told by the hint, else by the last (a jump segment by its
        /// length); double taps on the hint. skip: "Turn", "DoubleTap", "Jump0"...; seen: hints shown.
        /// </summary>
        private static S Play(HostProcess host, Func<S, bool> until, int steps = 400, string skip = "", ISet<string> seen = null)
        {
            var s = Do(host);
            string kind = null;
            var last = 0f;
            var done = new HashSet<string>();
            for (var i = 0; i < steps && !until(s); i++)
            {
                var commands = new List<string>();
                var exits = Regex.Match(s.GetValueOrDefault("crossroads", ""), "exits=(\\w+) at");
                var d = exits.Success ? Num(s, "at") : -1f;
                if (d > last + 5) (kind, done) = (Num(s, "distance") > 0 ? null : d > 130 ? "Jump" : kind == "Jump" ? null : kind, new HashSet<string>());
                last = d;
                var hint = Regex.Match(s["sprites"], "Hint Road(\\w+?) ").Groups[1].Value;
                if (hint != "") seen?.Add(hint);
                if (Moves.ContainsKey(hint)) kind = hint;
                if (exits.Success && d < 10 && !skip.Contains("Turn")) commands.Add(exits.Groups[1].Value == "Right" ? "swipe right" : "swipe left");
                for (var j = 0; kind != null && d >= 0 && j < Moves[kind].Length; j++)
                    if (d <= Moves[kind][j].At && done.Add(kind + j) && !skip.Contains(kind + j)) commands.Add(Moves[kind][j].Command);
                if (hint == "DoubleTap" && !skip.Contains(hint)) commands.Add("doubletap");
                commands.Add("frames 5");
                s = Do(host, commands.ToArray());
            }
            return s;
        }

        // 1. Start-up (besides StartUpTests): the locale picks the texts; the games service and Facebook start.
        [Theory]
        [InlineData("en", "Back", "Respawn for 1")]
        [InlineData("ru", "Назад", "Воскреснуть за 1")]
        public void LocalePicksTheTexts(string locale, string quit, string price)
        {
            using var host = Run(locale: locale);
            var s = Crash(host);
            Assert.Contains("Locale: " + locale, host.Output);
            Assert.Contains("Android: new GameServicesController()", host.Output);
            Assert.Contains("C# Facebook OnInitComplete", host.Output);
            Assert.Contains("LabelGameOverQuit=" + quit, s["labels"]);
            Assert.Contains("LabelGameOverPrice=" + price, s["labels"]);
        }

        // 2. Sign-in question; the choice starts the games service on later launches.
        [Theory]
        [InlineData("click ButtonYes", true)]
        [InlineData("click ButtonNo", false)]
        [InlineData("back", false)]
        public void SignInAnswerIsKeptAndUsedOnLaterLaunches(string answer, bool yes)
        {
            string data;
            using (var host = new HostProcess())
            {
                data = host.DataPath;
                host.Send("frames 120");
                var output = host.Send(answer);
                Assert.Equal(yes, output.Contains("Android: GameServicesController.connectUser()"));
                Assert.Contains("Main Menu/Panel", Screen(output)["panels"]);
                host.Send("back"); // the answer is saved with the profile's next save
                Assert.Equal(yes, host.ReadSave().Social.GooglePlusAutoLogin);
            }
            using var later = new HostProcess(data);
            Assert.Equal("MainMenuLevelState", State(Do(later, "frames 120")));
            Assert.Contains("C# AndroidGameServices.Initialize " + yes, later.Output);
            Assert.Equal(yes, later.Output.Contains("connectUser()"));
        }

        // 3. Main menu: only a tap on the runner starts a run; back saves and quits.
        [Theory]
        [InlineData(360, 640, true)]
        [InlineData(100, 1100, false)]
        public void TapOnTheRunnerStartsARun(int x, int y, bool starts)
        {
            using var host = Menu(From(T.None));
            var s = Do(host, $"tap {x} {y}", "frames 120");
            Assert.Equal(starts ? "RoadLevelState" : "MainMenuLevelState", State(s));
            Assert.Equal(starts, s["panels"].Contains("Game Menu/Panel") && !s["panels"].Contains("Main Menu/Panel"));
            Assert.Equal(starts, Num(s, "distance") > 5);
        }

        [Fact]
        public void BackOnTheMainMenuSavesAndQuits()
        {
            using var host = new HostProcess();
            host.Send("frames 120", "click ButtonYes");
            Assert.False(host.ReadSave().Social.GooglePlusAutoLoginOnce);
            var output = host.Send("back");
            Assert.Contains("Application.Quit", output);
            Assert.DoesNotContain("run: ", output); // the host has ended
            Assert.True(host.ReadSave().Social.GooglePlusAutoLoginOnce);
        }

        // 4. Hardcore: faster, its own score table, no respawn.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void HardcoreRunSpeedsUpFasterScoresToItsTableAndOffersNoRespawn(bool hardcore)
        {
            using var host = Menu(From(T.None));
            host.Send(hardcore ? "click ButtonHardcore" : "tap 360 640");
            var s = Play(host, x => Num(x, "distance") > 20, skip: "Turn");
            Assert.Contains("hardcore=" + hardcore, s["run"]);
            Assert.InRange(Num(s, "velocity"), hardcore ? 10.5f : 10.1f, hardcore ? 11f : 10.3f);
            Assert.Equal(hardcore, !Crash(host)["labels"].Contains("LabelGameOverPrice"));
            Assert.Equal(hardcore, host.Missing("ButtonGameOverRespawn"));
            var save = host.ReadSave();
            Assert.InRange(save.DistanceScore.Get(), 25, 29);
            Assert.Equal(hardcore ? save.DistanceScore.Get() : 0, save.HardcoreScore.Get());
        }

        // 5. Running: distance, speed, labels; the best-score popup once past the best (27 here) and 100.
        [Fact]
        public void RunCountsDistanceSpeedsUpAndShowsTheBestScorePopupPastTheBest()
        {
            using var host = Run();
            Crash(host);
            host.Send("click ButtonGameOverReplay");
            var s = Play(host, x => Num(x, "distance") > 90);
            Assert.Contains("LabelDistance=" + Math.Round(Num(s, "distance")), s["labels"]);
            Assert.Contains("LabelCoins=" + Num(s, "coins"), s["labels"]);
            Assert.InRange(Num(s, "velocity"), 10.7f, 11f);
            Assert.DoesNotContain("Best Score Text", s["labels"]);
            Assert.Contains("Best Score Text=New best!", Play(host, x => Num(x, "distance") > 101)["labels"]);
        }

        // 6. Moves: each passes its trap (the tutorial's segment of that step), a turn its crossroads.
        [Theory]
        [InlineData(T.RoadJump, "Jump")]
        [InlineData(T.RoadSlide, "Slide")]
        [InlineData(T.RoadTap, "Tap")]
        [InlineData(T.RoadTilt, "Tilt")]
        [InlineData(T.None, "Turn")]
        public void EachMovePassesItsTrap(T step, string kind)
        {
            using var host = Run(From(step));
            var seen = new HashSet<string>();
            var s = Play(host, x => Over(x) || (step == T.None ? Num(x, "distance") > 100 : seen.Contains(kind) && Num(x, "at") < 25), 600, seen: seen);
            Assert.True(Running(s), s["run"] + " " + s["crossroads"]);
        }

        // 7. Coins and power-ups on the road (this seed's road holds a gem and an energy power-up early on);
        // the coin line left of the runner before the pit at 280 is passed by, unless the magnet pulls it in.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CoinsAndPowerUpsOnTheRoadAreCollected(bool magnet)
        {
            using var host = Run(From(T.None, m => (m.SelectedPowerUp, m.PurchasedPowerUp[PowerUpType.Magnet]) = (PowerUpType.Magnet, true)));
            var s = Play(host, x => Num(x, "coins") >= 5);
            var coins = (int) Num(s, "coins");
            Assert.Equal(250 + coins, Num(s, "currency"));
            Assert.Equal(2 * coins, Num(s, "energy"));
            s = Play(host, x => Num(x, "distance") > 140);
            coins = (int) Num(s, "coins");
            Assert.Equal(250 + coins, Num(s, "currency"));
            Assert.Equal(6, Num(s, "greater"));
            Assert.True(Num(s, "energy") == 100 && coins < 50, s["run"]);
            coins = (int) Num(Play(host, x => Num(x, "distance") > 264), "coins");
            if (magnet) host.Send("doubletap");
            s = Play(host, x => Num(x, "distance") > 278);
            Assert.True(magnet ? Num(s, "coins") >= coins + 3 : Num(s, "coins") == coins, s["run"]);
            coins = (int) Num(s, "coins");
            host.Send("pause");
            var save = host.ReadSave();
            Assert.Equal(250 + coins, save.CurrencyMainLifetime);
            Assert.Equal(coins, save.Game.CollectedCoins);
        }

        [Fact]
        public void PowerUpIsPickedUpAtTheTopOfAJump()
        {
            using var host = Run();
            Play(host, x => Num(x, "distance") > 64.5f); // the gem lies 6 ahead
            var output = host.Send("swipe up", "frames 60");
            Assert.Contains("PlayOneShot Power Gems", output);
            Assert.Equal(6, Num(Screen(output), "greater"));
        }

        // 8. Double tap: nothing below a full meter; then the selected power, amplified by a spent charge; the meter's sprites.
        [Theory]
        [InlineData(PowerUpType.Currency, 0, "currency", 50)]
        [InlineData(PowerUpType.Currency, 1, "currency", 100)]
        [InlineData(PowerUpType.CurrencyGreater, 0, "greater", 1)]
        [InlineData(PowerUpType.Immunity, 0, "velocity", 20)]
        public void DoubleTapWithAFullMeterActivatesTheSelectedPower(PowerUpType power, int charges, string key, float gain)
        {
            using var host = Run(From(T.RoadDoubleTap, m => { m.SelectedPowerUp = power; m.PurchasedPowerUp[power] = true; m.PowerUpCharges[power] = charges; }));
            var s = Do(host, "frames 60", "doubletap", "frames 30");
            Assert.Equal(250, Num(s, "currency"));
            Assert.Contains("SpritePower=power_fill", s["sprites"]);
            s = Play(host, x => x["sprites"].Contains("Hint RoadDoubleTap"), 600, "DoubleTap"); // the step fills the meter
            Assert.Contains("SpritePower=power_full", s["sprites"]);
            var before = Num(s, key);
            s = Do(host, "doubletap", "frames 30");
            Assert.Equal(before + gain, Num(s, key), 1);
            Assert.Equal(0, Num(s, "energy"));
            Assert.Contains("SpritePower=power_cooldown", s["sprites"]);
            Assert.Contains("SpritePower=power_fill", Play(host, x => !x["sprites"].Contains("power_cooldown"), 100)["sprites"]);
            host.Send("pause");
            Assert.Equal(0, host.ReadSave().PowerUpCharges[power]);
        }

        // 9 and 10's tutorial revive. The kind shows on the screen: knives burst the body, fire burns
        // it; an obstacle throws the runner back at once, while an abyss lets him fall for long.
        [Theory]
        [InlineData(T.RoadJump, "Jump0", 113, "", false)] // pit: abyss
        [InlineData(T.RoadJump, "Jump1", 73, "Body Explosion", true)] // spikes: bottom knives
        [InlineData(T.RoadSlide, "Slide0", 73, "Body Burned", true)] // fire beam: fire
        [InlineData(T.RoadTilt, "Tilt0", 73, "Body Explosion", true)] // left blades: side knives
        [InlineData(T.RoadTap, "Tap0", 73, "", true)] // door: obstacle
        [InlineData(T.RoadJump, "Turn", 4, "", true)] // missed crossroads: obstacle
        public void EachTrapEndsTheRunWithItsDeathAndTheTutorialRevives(T step, string skip, float at, string effect, bool downWithinASecond)
        {
            using var host = Run(From(step));
            var s = Play(host, Over, 800, skip);
            Assert.True(Over(s), s["run"]);
            Assert.InRange(Num(s, "at"), at - 2, at + 2);
            Assert.Equal(effect, s["effects"]);
            s = Do(host, "frames 60");
            Assert.Equal(downWithinASecond, s["run"].Contains("gameover=True"));
            Assert.DoesNotContain("PanelGameOver", s["panels"]);
            Assert.True(Running(Play(host, x => !Over(x), 30, "Turn")));
        }

        // 10. Game over: scores saved; Respawn costs 1 + respawns - the revive skill (at least 1), gives
        // immunity (crossroads turn on their own) and keeps 30% of the speed gained.
        [Theory]
        [InlineData(0, "Respawn for 2")]
        [InlineData(2, "Respawn for 1")]
        public void GameOverSavesScoresAndRespawnCostsGreaterCurrency(int reviveSkill, string secondPrice)
        {
            using var host = Run(From(T.None, m => m.Skills[SkillType.ReducedRespawnCost] = reviveSkill));
            var speed = Num(Play(host, x => State(x) == "CrossroadsLevelState", skip: "Turn"), "velocity") - 10;
            var s = Crash(host);
            Assert.Contains("Game Menu/PanelGameOver", s["panels"]);
            Assert.Contains("LabelGameOverPrice=Respawn for 1", s["labels"]);
            var save = host.ReadSave();
            Assert.Equal((int) Num(s, "distance"), save.DistanceScore.Get());
            Assert.Equal((int) Num(s, "distance"), save.PointsScore.Get());
            s = Do(host, "click ButtonGameOverRespawn");
            Assert.True(Running(s), s["run"]);
            Assert.Equal(4, Num(s, "greater"));
            Assert.InRange(Num(s, "velocity") - 10, 0.3f * speed - 0.02f, 0.3f * speed + 0.05f);
            var first = Num(s, "distance");
            s = Play(host, Over, 600, "Turn");
            Assert.True(Num(s, "distance") > first + 40, "no turn on its own while immune");
            Assert.Contains("LabelGameOverPrice=" + secondPrice, s["labels"]);
            Assert.Equal(1, host.ReadSave().Game.RespawnCount);
        }

        [Fact]
        public void RespawnWithoutEnoughGreaterCurrencyDoesNothing()
        {
            using var host = Run(From(T.None, m => m.CurrencyGreater = 0));
            Crash(host);
            var s = Do(host, "click ButtonGameOverRespawn", "frames 30");
            Assert.True(Over(s));
            Assert.Contains("Game Menu/PanelGameOver", s["panels"]);
        }

        [Theory]
        [InlineData("click ButtonGameOverReplay", "StartGameLevelState", "Game Menu/Panel")]
        [InlineData("click ButtonGameOverQuit", "MainMenuLevelState", "Main Menu/Panel")]
        [InlineData("back", "MainMenuLevelState", "Main Menu/Panel")]
        public void ReplayStartsANewRunAtOnceAndQuitGoesToTheMenuBothCountingTowardAnAd(string command, string state, string panel)
        {
            using var host = Run();
            Crash(host);
            var output = host.Send(command);
            var s = Screen(output);
            Assert.Equal(state, State(s));
            Assert.Contains(panel, s["panels"]);
            Assert.Equal(0, Num(s, "distance"));
            Assert.Contains("InterstitialAd.isLoaded()", output);
        }

        // 11. Pause, three ways in: time stops, the score is saved; Resume counts 3 s down; Quit asks first.
        [Theory]
        [InlineData("pause")]
        [InlineData("back")]
        [InlineData("click ButtonPause")]
        public void PauseStopsTheRunSavesTheScoreAndResumeCountsDown(string command)
        {
            using var host = Run();
            var s = Do(host, "frames 90", command, "frames 60");
            Assert.Equal("PauseLevelState", State(s));
            Assert.Contains("Pause Menu/Panel", s["panels"]);
            var distance = Num(s, "distance");
            Assert.Equal((int) distance, host.ReadSave().DistanceScore.Get());
            Assert.Contains("LabelCountdown=3", Do(host, "click ButtonResume")["labels"]);
            s = Do(host, "frames 90");
            Assert.Contains("LabelCountdown=2", s["labels"]);
            Assert.Equal(distance, Num(s, "distance"));
            s = Do(host, "frames 100");
            Assert.Equal("RoadLevelState", State(s));
            Assert.True(Num(s, "distance") > distance);
        }

        [Theory]
        [InlineData("click ButtonQuitYes", "MainMenuLevelState")]
        [InlineData("click ButtonQuitNo", "PauseLevelState")]
        [InlineData("back", "PauseLevelState")]
        public void QuitFromPauseAsksToConfirm(string answer, string state)
        {
            using var host = Run();
            var s = Do(host, "frames 90", "click ButtonPause", "click ButtonQuit");
            Assert.Contains("Panel/WindowQuitConfirm", s["panels"]);
            s = Do(host, answer, "frames 30");
            Assert.Equal(state, State(s));
            Assert.DoesNotContain("WindowQuitConfirm", s["panels"]);
            Assert.True(host.ReadSave().DistanceScore.Get() > 5);
        }

        // 12. Settings: each toggle saved at once.
        [Theory]
        [InlineData("ButtonSounds", "SpriteSounds")]
        [InlineData("ButtonMusic", "SpriteMusic")]
        public void SoundAndMusicTogglesAreSavedAtOnce(string button, string sprite)
        {
            using var host = Menu();
            Assert.Contains("Main Menu/PanelSettings", Do(host, "click ButtonSettings")["panels"]);
            foreach (var on in new[] { false, true })
            {
                Assert.Contains(sprite + (on ? "=sound_on" : "=sound_off"), Do(host, "click " + button)["sprites"]);
                var save = host.ReadSave();
                Assert.Equal(on, button == "ButtonSounds" ? save.SoundOn : save.MusicOn);
            }
            Assert.Equal("MainMenuLevelState", State(Do(host, "click ButtonSettingsBack")));
        }

        [Fact]
        public void TutorialToggleMarksAllStepsDoneOrResetsThem()
        {
            using var host = Menu();
            foreach (var done in new[] { true, false })
            {
                host.Send("click ButtonSettings", "click ButtonTutorial");
                Assert.All(Steps, t => Assert.Equal(done, host.ReadSave().IsTutorialCompleted(t)));
                host.Send("click ButtonSettingsBack");
            }
        }

        // 20. Tutorial from a fresh profile, step by step to its end; then normal roads with coins.
        [Fact]
        public void TutorialCompletesStepByStepThenNormalRoadsWithCoinsFollow()
        {
            using var host = Menu();
            host.Send("tap 360 640");
            var seen = new HashSet<string>();
            Play(host, x => Num(x, "distance") > 0, 3000, seen: seen);
            // Leaving the tutorial saved the progress.
            Assert.Equal(Steps, Steps.Where(host.ReadSave().IsTutorialCompleted));
            Assert.Equal(new[] { "DoubleTap", "Jump", "Slide", "Tap", "Tilt", "Turn" }, seen.OrderBy(k => k));
            // The double tap's coin shower gave 50; coins on the road follow.
            Assert.True(Num(Play(host, x => Num(x, "coins") > 50, 600), "coins") > 50);
        }

        // 21. Sounds, as the audio stand-in prints them: with sound off they play at volume 0; a coin
        // streak rises in pitch; when the magnet pulls two coins in at once, the coin group's cooldown
        // drops the second one's sound; music stops when it is switched off.
        [Fact]
        public void SoundsFollowTheSettingsAndCoinsRiseInPitchWithinTheirGroupsCooldown()
        {
            using var host = Run(From(T.None, m => (m.SoundOn, m.SelectedPowerUp, m.PurchasedPowerUp[PowerUpType.Magnet]) = (false, PowerUpType.Magnet, true)));
            var coins = Num(Play(host, x => Num(x, "energy") == 100), "coins");
            var pitches = Regex.Matches(host.Output, "PlayOneShot Coin volume=0 pitch=([\\d.]+) listener=1")
                .Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(coins, pitches.Length);
            Assert.True(pitches.Take(5).Zip(pitches.Skip(1)).All(p => p.First < p.Second), string.Join(" ", pitches));
            var output = host.Send("doubletap");
            Assert.Contains("Audio: PlayOneShot Power Magnet volume=0", output);
            Assert.Single(Regex.Matches(output, "PlayOneShot Coin"));
            Assert.Equal(coins + 2, Num(Screen(output), "coins"));
            Assert.Contains("Audio: Play Music", host.Output);
            Assert.Contains("Audio: Stop Music", host.Send("pause", "click ButtonQuit", "click ButtonQuitYes", "click ButtonSettings", "click ButtonMusic"));
        }
    }
}
