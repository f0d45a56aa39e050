/*
 * Tests the game rules in this process: score tables and score updates, the serializer, pooled
 * stacks and queues, string formatting, spline and road geometry, touch input states, and social
 * and ad reporting. A module initializer points the save folder at a fresh path before anything
 * loads the profile. RuleSetup supplies approximate vector checks and builds and prints score
 * tables. Every class that touches shared static state, such as the saved profile, engine frames,
 * FB or the ad counter, joins one collection with parallel runs turned off. RuleModelTests works
 * only on objects it creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Model.Level;
using Assets.Scripts.Model.Player;
using GameModel;
using GameSerializer;
using UnityEngine;
using Xunit;

namespace Tests;

internal static class RuleSetup
{
    // SerializationHelper loads its save once per process from PERSISTENT_DATA_PATH: an empty folder.
    [ModuleInitializer]
    internal static void FreshDataPath() => Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", HostProcess.NewDataPath());

    /// <summary>
    /// Passes when the two vectors lie within 0.001 of each other.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);

    /// <summary>
    /// Builds a table from (version, game, score) tuples in the order given, so a test controls the
    /// version code of every row.
    /// </summary>
    internal static ScoreData Table(params (int version, int game, float score)[] rows)
    {
        var t = new ScoreData();
        foreach (var r in rows) t.Rows.Add(new ScoreRow { GameVersionCode = r.version, GameId = r.game, Score = r.score });
        return t;
    }

    /// <summary>
    /// Prints a table as id:score pairs in stored order, e.g. "2:300,1:100".
    /// </summary>
    internal static string Rows(ScoreData t) => string.Join(",", t.Rows.Select(r => r.GameId + ":" + r.Score));
}

[CollectionDefinition("Rule in-process", DisableParallelization = true)]
public class RuleInProcessCollection { }

public class RuleModelTests
{
    /// <summary>
    /// Version code defaults to 1; the score table test passes 2 to stand for a newer version.
    /// </summary>
    private static GameData Game(int id, int version = 1) => new GameData { GameId = id, GameVersionCode = version };

    [Fact]
    public void ScoreTableKeepsTheBestTwoRowsNewestVersionFirst()
    {
        var t = new ScoreData();
        t.SetupMax(Game(1), 0.1f);
        // A score of 0.1 adds no row.
        Assert.Empty(t.Rows);
        t.SetupMax(Game(1), 100f);
        t.SetupMax(Game(2), 300f);
        // With two rows held, a score of 50 below both is dropped.
        t.SetupMax(Game(3), 50f);
        Assert.Equal("2:300,1:100", RuleSetup.Rows(t));
        t.SetupMax(Game(1), 100.05f);
        // For game 1, already listed, 100.05 leaves its row at 100, while the 80 below replaces
        // it.
        Assert.Equal("2:300,1:100", RuleSetup.Rows(t));
        t.SetupMax(Game(1), 80f);
        Assert.Equal("2:300,1:80", RuleSetup.Rows(t));
        t.SetupMax(Game(4), 200f);
        // Game 4 at 200 pushes out game 1 at 80.
        Assert.Equal("2:300,4:200", RuleSetup.Rows(t));
        t.SetupMax(Game(5, 2), 10f);
        // A row from the newer version code goes first even at 10, and game 4 falls off the
        // two-row table; Get reads that first row, giving 10.
        Assert.Equal("5:10,2:300", RuleSetup.Rows(t));
        Assert.Equal(10, t.Get());
    }

    [Fact]
    public void UpdateScoreFillsTheTablesAndPureDistanceStopsAtTheFirstRespawn()
    {
        var m = new PlayerModel(true);
        // With no game in progress, the score is 0.
        Assert.Equal(0, m.UpdateScore(2f, false));
        m.Game = m.NewGame(GameType.Endless);
        m.Game.Distance = 150.7f;
        // Distance 150.7 times factor 2 gives 301.4, returned as 301. The pure table stores the
        // raw distance and the points table the product.
        Assert.Equal(301, m.UpdateScore(2f, false));
        Assert.Equal("1:150.7", RuleSetup.Rows(m.PureScore));
        Assert.Equal("1:301.4", RuleSetup.Rows(m.PointsScore));
        // The hardcore table fills only when the second argument is true.
        Assert.Empty(m.HardcoreScore.Rows);

        m.Game.RespawnCount = 1;
        m.Game.Distance = 200f;
        // After a respawn, 200 goes to the distance and hardcore tables, but the pure table keeps
        // 150.7.
        Assert.Equal(200, m.UpdateScore(1f, true));
        Assert.Equal("1:200", RuleSetup.Rows(m.DistanceScore));
        Assert.Equal("1:150.7", RuleSetup.Rows(m.PureScore));
        Assert.Equal("1:200", RuleSetup.Rows(m.HardcoreScore));
    }

    [Fact]
    public void NewGameTakesANewIdAndTheBestDistanceAsPersonalBest()
    {
        var m = new PlayerModel(true);
        m.Game = m.NewGame(GameType.Endless);
        // The first game gets id 1, and with no best distance yet it starts with the personal best
        // already reached at 0.
        Assert.Equal((1, true, 0f, GameType.Endless), (m.Game.GameId, m.Game.PersonalBestScoreReached, m.Game.PersonalBestScore, m.Game.GameType));
        m.Game.Distance = 120f;
        m.UpdateScore(1f, false);
        var next = m.NewGame(GameType.Endless);
        // The next game takes id 2 and the best distance so far, 120, as a personal best not yet
        // reached.
        Assert.Equal((2, false, 120f), (next.GameId, next.PersonalBestScoreReached, next.PersonalBestScore));
    }
}

[Collection("Rule in-process")]
public class RuleSerializerTests
{
    /// <summary>
    /// A GameData subtype the serializer does not know.
    /// </summary>
    private class BonusGame : GameData { }

    private static byte[] Save(PlayerModel model)
    {
        var stream = new MemoryStream();
        new GameModelSerializer().Serialize(stream, model);
        return stream.ToArray();
    }

    /// <summary>
    /// Reads a PlayerModel from the bytes, passing null for the existing value.
    /// </summary>
    private static PlayerModel Load(byte[] bytes) => (PlayerModel) new GameModelSerializer().Deserialize(new MemoryStream(bytes), null, typeof(PlayerModel));

    [Fact]
    public void RoundTripKeepsTheProfileAndWritesGameModelNumbers()
    {
        var m = new PlayerModel(true) { GameIdCycle = 7, CurrencyMain = 1234, CurrencyGreater = 9, SelectedPowerUp = PowerUpType.Slow, LifetimeDistance = 4321.5, MusicOn = false, InterstitialRotation = 6 };
        m.Skills[SkillType.ReducedRespawnCost] = 3;
        m.CompletedTutorials[TutorialType.RoadTap] = true;
        m.PowerUpCharges[PowerUpType.Magnet] = 2;
        m.PurchasedPowerUp[PowerUpType.Immunity] = true;
        m.Game = new GameData { GameId = 7, GameType = GameType.Endless, Distance = 12.5f, RespawnCount = 2, PersonalBestScore = 99f, PersonalBestScoreReached = true };
        m.DistanceScore.Rows.Add(new ScoreRow { GameVersionCode = 1, GameId = 7, Score = 12.5f, Date = new DateTime(2020, 1, 2, 3, 4, 5) });
        m.Social.FacebookAutoLogin = true;
        m.Social.LifetimeCoinsUnlocked = 77;
        // Serializing both models to JSON with fields included compares every nested value, not
        // just references.
        var json = new JsonSerializerOptions { IncludeFields = true };
        Assert.Equal(JsonSerializer.Serialize(m, json), JsonSerializer.Serialize(Load(Save(m)), json));

        // Pins the exact bytes the serializer writes for a model with only this one field set, so
        // any change in how the field is encoded fails here.
        Assert.Equal("C0-20-D8-04", BitConverter.ToString(Save(new PlayerModel { SelectedPowerUp = PowerUpType.Slow })));
    }

    [Theory]
    [InlineData("C0-20-C2-03")] // SelectedPowerUp = 450
    [InlineData("E2-12-03-08-96-01")] // a skill entry whose key is 150
    public void UnknownEnumNumberInTheStreamIsRefused(string hex)
    {
        // Turns the dash-separated hex text into raw bytes for the serializer.
        var bytes = hex.Split('-').Select(b => Convert.ToByte(b, 16)).ToArray();
        Assert.Throws<ProtoBuf.ProtoException>(() => Load(bytes));
    }

    [Fact]
    public void UnexpectedSubtypeIsRefused()
    {
        // Saving a model whose game is an unregistered subtype throws instead of writing.
        Assert.Throws<InvalidOperationException>(() => Save(new PlayerModel(true) { Game = new BonusGame() }));
    }

    [Fact]
    public void CloneIsADeepCopy()
    {
        var source = new PlayerModel(true) { CurrencyMain = 42 };
        source.Skills[SkillType.MagnetDuration] = 2;
        source.Game = source.NewGame(GameType.Endless);
        // The copy must own a separate game object, and changing its skills must leave the source
        // at 2.
        var copy = SerializationHelper.Clone(source);
        Assert.NotSame(source.Game, copy.Game);
        Assert.Equal((42, 2, 1), (copy.CurrencyMain, copy.GetSkill(SkillType.MagnetDuration), copy.Game.GameId));
        copy.Skills[SkillType.MagnetDuration] = 5;
        Assert.Equal(2, source.GetSkill(SkillType.MagnetDuration));
    }
}

[Collection("Rule in-process")]
public class RuleCollectionTests
{
    [Fact]
    public void ArrayStackIsLastInFirstOutGrowsAndRefusesWhenEmpty()
    {
        var s = new ArrayStack<int>(2);
        // Starting at capacity 2, the stack grows to hold 17, and Push returns the value it
        // stored.
        for (var i = 1; i <= 17; i++) Assert.Equal(i, s.Push(i));
        // DebugGet(0) reads the bottom, the first value pushed.
        Assert.Equal((17, 17, 1), (s.Count, s.Peek(), s.DebugGet(0)));
        for (var i = 17; i >= 1; i--) Assert.Equal(i, s.Pop());
        Assert.True(s.IsEmpty);
        // Pop and Peek throw on an empty stack.
        Assert.Throws<InvalidOperationException>(() => s.Pop());
        Assert.Throws<InvalidOperationException>(() => s.Peek());
    }

    [Fact]
    public void PoolArrayStackCreatesWhenEmptyAndPeekKeepsTheNewObject()
    {
        var made = 0;
        // The factory counts its calls, so the final check proves how many objects were created.
        var pool = new PoolArrayStack<string>(p => "made" + ++made, "Rule Pool");
        Assert.Equal("made1", pool.Pop());
        Assert.True(pool.IsEmpty);
        // Peek on an empty pool creates an object and keeps it, so Count becomes 1 and the next
        // Pop returns the same one.
        Assert.Equal("made2", pool.Peek());
        Assert.Equal(1, pool.Count);
        Assert.Equal("made2", pool.Pop());
        pool.Push("kept");
        Assert.Equal("kept", pool.Pop());
        // Only two objects were made: "kept" was pushed and then reused.
        Assert.Equal(2, made);
    }

    [Fact]
    public void ArrayQueueIsFirstInFirstOutGrowsAndRefusesWhenEmpty()
    {
        var q = new ArrayQueue<int>(2);
        // Starting at capacity 2, the queue grows to 17, and values come back out in the order
        // they went in.
        for (var i = 1; i <= 17; i++) Assert.Equal(i, q.Enqueue(i));
        Assert.Equal(17, q.Count);
        for (var i = 1; i <= 17; i++) Assert.Equal(i, q.Dequeue());
        Assert.True(q.IsEmpty);
        Assert.Throws<InvalidOperationException>(() => q.Dequeue());
    }

    [Fact]
    public void StringPoolFormats()
    {
        // Numbers are grouped by threes with spaces, and small values have no padding.
        Assert.Equal("1 234 567", 1234567.GetScoreNumber());
        Assert.Equal("42", 42.GetScoreNumber());
        // FormatScoreNumber pads 42 to four characters with leading spaces.
        Assert.Equal("  42", StringPool.FormatScoreNumber(42));
        Assert.Equal("02:05", StringPool.GetTimeNumber(125));
        // Seconds become mm:ss, and minutes do not wrap into hours: 3725 is 62:05.
        Assert.Equal("62:05", StringPool.GetTimeNumber(3725));
        // Repeated calls return the same cached string instance.
        Assert.Same(StringPool.GetTimeNumber(125), StringPool.GetTimeNumber(125));
    }

    [Fact]
    public void ActivationQueueSwitchesTwoObjectsEachWayPerFrameWhileRunning()
    {
        // The factory returns null; the pool is only used to count objects handed back by
        // deactivation.
        var pool = new PoolArrayStack<PoolObject>(p => null, "Rule Queue Pool");
        var objects = Enumerable.Range(0, 3).Select(i =>
        {
            var go = new GameObject("Rule Queued " + i);
            go.SetActive(false);
            return new PoolObject(go, pool);
        }).ToArray();
        foreach (var o in objects) ActivationQueue.Activate(o);
        // Activate only queues an object; nothing turns on until the queue runs.
        Assert.DoesNotContain(objects, o => o.GameObject.activeSelf);

        var runner = new GameObject("Rule Queue Runner").AddComponent<MonoBehaviour>();
        runner.StartCoroutine(ActivationQueue.RunQueue());
        // Starting the coroutine runs its first step at once, turning two of three objects on.
        Assert.Equal(2, objects.Count(o => o.GameObject.activeSelf));
        Engine.Frame();
        Assert.Equal(3, objects.Count(o => o.GameObject.activeSelf));

        foreach (var o in objects) ActivationQueue.Deactivate(o);
        Engine.Frame();
        // Deactivation also goes two per frame, and each object switched off is pushed back into
        // its pool: 1 active and 2 pooled, then 0 and 3.
        Assert.Equal((1, 2), (objects.Count(o => o.GameObject.activeSelf), pool.Count));
        Engine.Frame();
        Assert.Equal((0, 3), (objects.Count(o => o.GameObject.activeSelf), pool.Count));
        // Switching the runner off stops its coroutine, so later tests do not share the queue
        // runner.
        runner.gameObject.SetActive(false);
    }
}

[Collection("Rule in-process")]
public class RuleGeometryTests
{
    private static RoadModel Road(Vector3[] points, bool left = true, bool middle = true, bool right = true)
    {
        var go = new GameObject("Rule Road " + Guid.NewGuid());
        // Kept inactive while the fields are set, so Awake computes the angles from these points
        // when the object is switched on.
        go.SetActive(false);
        var road = go.AddComponent<RoadModel>();
        road.Positions = road.SplinePositions = points;
        road.LeftLaneCoins = left;
        road.MiddleLaneCoins = middle;
        road.RightLaneCoins = right;
        go.SetActive(true);
        return road;
    }

    [Fact]
    public void CatmullRomPassesThroughThePointsAndMirrorsTheEnds()
    {
        Vector3[] p = { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(10, 0, 10) };
        // Parameters outside 0 to 1 land on the end points, and 0.5 lands exactly on the middle
        // point.
        RuleSetup.Near(p[0], CatmullRomSpline.Calculate(-1f, p));
        RuleSetup.Near(p[1], CatmullRomSpline.Calculate(0.5f, p));
        RuleSetup.Near(p[2], CatmullRomSpline.Calculate(2f, p));
        // At 0.25 the first half-segment is at local t 0.5, with a mirrored point 2·p0 − p1 =
        // (0,0,−10) before the start. This gives x = 0.5·(−10·0.25 + 10·0.125) = −0.625 and z =
        // 5.625.
        RuleSetup.Near(new Vector3(-0.625f, 0, 5.625f), CatmullRomSpline.Calculate(0.25f, p));
        RuleSetup.Near(new Vector3(4.375f, 0, 10.625f), CatmullRomSpline.Calculate(0.75f, p));
        // A single point returns that point for any parameter.
        RuleSetup.Near(p[1], CatmullRomSpline.Calculate(0.3f, new[] { p[1] }));
    }

    [Theory]
    [InlineData(0, 0, 10, 10, 0, 20, 0f, 45f, 0f, 0f)] // bends right
    [InlineData(-10, 0, 10, -10, 0, 20, -45f, 0f, 0f, 0f)] // veers left
    [InlineData(0, 5, 5, 0, 0, 10, 0f, 0f, -45f, 45f)] // over a hump
    public void RoadAwakeComputesEnterAndExitAngles(float x1, float y1, float z1, float x2, float y2, float z2,
        float enter, float exit, float enterY, float exitY)
    {
        var last = new Vector3(x2, y2, z2);
        var road = Road(new[] { Vector3.zero, new Vector3(x1, y1, z1), last });
        // The enter angle comes from the first segment and the exit from the last, with RoadAngle
        // = exit − enter. A climb shows as −45 and the descent after it as 45.
        Assert.Equal((enter, exit, exit - enter, enterY, exitY), (road.EnterAngle, road.ExitAngle, road.RoadAngle, road.EnterAngleY, road.ExitAngleY));
        RuleSetup.Near(Vector3.zero, road.FirstPoint);
        RuleSetup.Near(last, road.LastPoint);
    }

    [Fact]
    public void RoadLanesFollowTheCoinFlags()
    {
        var road = Road(new[] { Vector3.zero, new Vector3(0, 0, 10) }, left: false);
        // With the left lane off, only lanes 0 and 1 stay active, numbered from −1 on the left.
        Assert.Equal(new[] { 0, 1 }, road.ActiveLanes);
        Assert.Equal(3, road.FreeLanesKey());
        Assert.False(road.IsLaneAllowed(-1));
        // Asking about the disabled left lane gives lane 0; asking about lane 5 throws a plain
        // Exception.
        Assert.Equal(0, road.RandomLane(-1));
        Assert.Throws<Exception>(() => road.RandomLane(5));
        Assert.Equal(new[] { -1, 1 }, Road(new[] { Vector3.zero, new Vector3(0, 0, 10) }, middle: false).ActiveLanes);
    }
}

[Collection("Rule in-process")]
public class RuleInputTests
{
    /// <summary>
    /// inputStates is private, so reflection reads the per-finger state map to see which state
    /// finger 0 is in.
    /// </summary>
    private static readonly FieldInfo InputStates = typeof(PlayerController).GetField("inputStates", BindingFlags.NonPublic | BindingFlags.Instance);
    private static readonly Vector3 Start = new Vector3(360, 640, 0);

    private static PlayerController Player()
    {
        var go = new GameObject("Rule Touch Player");
        go.SetActive(false);
        var player = go.AddComponent<PlayerController>();
        // ResetInput prepares the state map before a touch state is set for finger 0.
        player.ResetInput();
        return player;
    }

    private static PlayerInputState Touch(PlayerController player, bool afterDoubleTap = false)
    {
        var state = new TouchPlayerInputState(player, Start, 0, afterDoubleTap);
        player.SetInputState(state, 0);
        return state;
    }

    private static PlayerInputState State(PlayerController player) => ((Dictionary<int, PlayerInputState>) InputStates.GetValue(player))[0];

    [Theory]
    [InlineData(0, 40, UserMotionType.SwipeUp, false)]
    [InlineData(10, -26, UserMotionType.SwipeDown, true)]
    [InlineData(-30, 30, UserMotionType.SwipeLeft, true)]
    [InlineData(31, 0, UserMotionType.SwipeRight, false)]
    [InlineData(25, 0, UserMotionType.None, true)]
    public void ReleaseSwipesPast25PixelsAndTapsWithin30(float dx, float dy, UserMotionType motion, bool tap)
    {
        var player = Player();
        // A swipe needs more than 25 px on an axis, so 25 gives None. The tap check allows up to
        // 30 px on each axis: (−30,30) still counts as a tap, while 31 or 40 does not. An equal
        // pull such as (−30,30) is read as a sideways swipe.
        Touch(player).OnTouchUp(Start + new Vector3(dx, dy, 0), 0);
        Assert.Equal(motion, player.MotionType);
        // SecondaryMotionType reads Tap in every row, even where the next state is the plain idle
        // one.
        Assert.Equal(UserMotionType.Tap, player.SecondaryMotionType);
        Assert.IsType(tap ? typeof(IdleAfterTapInputState) : typeof(IdlePlayerInputState), State(player));
    }

    [Theory]
    [InlineData(0, 61, UserMotionType.SwipeUp)]
    [InlineData(61, 61, UserMotionType.SwipeUp)]
    [InlineData(-61, 0, UserMotionType.SwipeLeft)]
    [InlineData(0, -60, UserMotionType.None)]
    public void MoveSwipesPast60PixelsOnce(float dx, float dy, UserMotionType motion)
    {
        var player = Player();
        var state = Touch(player);
        // A move swipes only past 60 px. At equal (61,61) it goes up, unlike the sideways result a
        // release gives on a tie.
        state.OnTouchMove(Start + new Vector3(dx, dy, 0), 0);
        Assert.Equal(motion, player.MotionType);
        // A move too short to swipe leaves the same touch state in place; a swipe hands over to
        // idle.
        if (motion == UserMotionType.None) Assert.Same(state, State(player));
        else Assert.IsType<IdlePlayerInputState>(State(player));
    }

    [Fact]
    public void NoTapAfterHalfASecondOrOnADoubleTapsSecondPressOrFromAnotherFinger()
    {
        var player = Player();
        var state = Touch(player);
        // A release from finger 1 is ignored, and the state stays.
        state.OnTouchUp(Start, 1);
        Assert.Same(state, State(player));
        // 31 frames are just over half a second at 1/60 s each, so the release after them is not a
        // tap.
        Engine.Frames(31);
        state.OnTouchUp(Start, 0);
        Assert.IsType<IdlePlayerInputState>(State(player));
        // The second press of a double tap never yields a tap state either.
        Touch(player, afterDoubleTap: true).OnTouchUp(Start, 0);
        Assert.IsType<IdlePlayerInputState>(State(player));
    }
}

[Collection("Rule in-process")]
public class RuleSocialTests
{
    private class Services : IGameServices
    {
        public readonly List<string> Calls = new List<string>();
        public bool IsSignedIn { get; set; }
        /// <summary>
        /// Records achievement ids with the prefix and the _ID suffix stripped, so tests compare
        /// short names such as POWER_GAL.
        /// </summary>
        public void UnlockAchievement(string id) { Calls.Add(id.Replace("YOUR_ACHIEVEMENT_", "").Replace("_ID", "")); }
        public void ReportScore(string id, int score) { }
        public void SetCallback(IGameServicesCallback callback) { }
        public void Initialize(bool autoLogin) { }
        public void ToggleLoginState() { }
        public void ShowLeaderboards() { }
        public void ShowAchievements() { }
        public bool IsOperationInProgress { get { return false; } }
        public void OnSignInFailed() { }
        public void OnSignInSucceeded() { }
    }

    private class Callback : IGameServicesCallback
    {
        public readonly List<string> Calls = new List<string>();
        public void ShowLoginButton(bool show) { Calls.Add("show " + show); }
        public void SetLoginButtonText(string key) { Calls.Add("text " + key); }
        public void OnLoginStateChanged(bool isLoggedIn) { Calls.Add("logged in " + isLoggedIn); }
    }

    [Fact]
    public void StubGameServicesHidesTheLoginAndStaysSignedOut()
    {
        var callback = new Callback();
        var stub = new StubGameServices();
        stub.SetCallback(callback);
        stub.SetCallback(null);
        // Setting a callback on the stub hides the login, sets the logout text and reports signed
        // out. Setting null afterwards adds no calls.
        Assert.Equal(new[] { "show False", "text Google Plus Logout", "logged in False" }, callback.Calls);
        // The stub is never signed in, so reporting achievements through it returns false.
        Assert.False(SocialProcessor.ReportAchievementsSafe(stub));
    }

    private static List<string> Achievements(float pure, int powers, double lifetime, int coins, bool signedIn = true)
    {
        var m = SerializationHelper.PlayerModel;
        m.PureScore = RuleSetup.Table((1, 1, pure));
        // Marks the first `powers` entries of PowerUpTypeExt.All as bought and the rest as not.
        foreach (var t in PowerUpTypeExt.All) m.PurchasedPowerUp[t] = Array.IndexOf(PowerUpTypeExt.All, t) < powers;
        m.LifetimeDistance = lifetime;
        m.CurrencyMainLifetime = coins;
        var services = new Services { IsSignedIn = signedIn };
        // Reporting returns whether the services are signed in; the unlock calls the fake recorded
        // are returned.
        Assert.Equal(signedIn, SocialProcessor.ReportAchievementsSafe(services));
        return services.Calls;
    }

    [Fact]
    public void AchievementsUnlockAtTheirThresholdsAndLifetimeOnesOnlyWhenGrown()
    {
        // A fresh SocialData clears the levels earlier tests recorded in the shared profile.
        SerializationHelper.PlayerModel.Social = new SocialData();
        Assert.Empty(Achievements(20000f, 6, 300000, 60000, signedIn: false));
        // Values just under every threshold unlock nothing, yet the pure level is stored, cut to
        // 999.
        Assert.Empty(Achievements(999.9f, 3, 249999.5, 49999));
        Assert.Equal(999, SerializationHelper.PlayerModel.Social.PureDistanceUnlocked);
        Assert.Equal(new[] { "POWER_GAL", "LIGHT_RUNNING", "SPORTSMAN", "BIKE_MAN", "LIGHT_FOOT", "CURIOUS_APE", "STINGY_GUY" },
            Achievements(15000f, 4, 250000, 50000));
        // Pure 20000 adds FIRE_FOOT. The lifetime ones are not sent again, because lifetime
        // distance and coins have not grown since the last report.
        Assert.Equal(new[] { "POWER_GAL", "LIGHT_RUNNING", "SPORTSMAN", "BIKE_MAN", "LIGHT_FOOT", "FIRE_FOOT" },
            Achievements(20000f, 4, 250000, 50000));
    }

    [Fact]
    public void FacebookScoreIsPostedFrom100WhenLoggedIn()
    {
        FB.Login("email");
        SocialProcessor.ReportFacebookScore(100);
        // 100 is posted and 99 is not.
        SocialProcessor.ReportFacebookScore(99);
        Assert.Equal(100, FB.PostedScore);
        FB.Logout();
        // After logout, even 150 is not posted.
        SocialProcessor.ReportFacebookScore(150);
        Assert.Equal(100, FB.PostedScore);
    }

    [Fact]
    public void InterstitialShowsWhenSevenGameEndsWereCountedThenEverySeventh()
    {
        var ads = new GameObject("Rule Ads").AddComponent<AdSupport>();
        // One frame lets the component start before the counter is reset.
        Engine.Frame();
        SerializationHelper.PlayerModel.InterstitialRotation = 0;
        var shown = AndroidJavaObject.AdsShown;
        for (var i = 0; i < 7; i++) ads.ShowInterstitial(false);
        // Seven ends without a show count the rotation up to 7. A call with true neither shows nor
        // counts.
        ads.ShowInterstitial(true);
        Assert.Equal((shown, 7), (AndroidJavaObject.AdsShown, SerializationHelper.PlayerModel.InterstitialRotation));
        ads.ShowInterstitial(false);
        // The next end at a count of 7 shows the ad; after that, every seventh end shows it again.
        Assert.Equal(shown + 1, AndroidJavaObject.AdsShown);
        for (var i = 0; i < 6; i++) ads.ShowInterstitial(false);
        Assert.Equal(shown + 1, AndroidJavaObject.AdsShown);
        ads.ShowInterstitial(false);
        Assert.Equal(shown + 2, AndroidJavaObject.AdsShown);
    }
}
