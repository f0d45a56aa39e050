/*
 * Holds the player's saved state as protobuf contracts. A PlayerModel profile carries settings,
 * currencies, power-up tables, the current run as GameData, and four best-score tables made of
 * ScoreData and ScoreRow. After a profile is read back, UpdateAfterDeserialization fills in
 * missing power-up entries and score tables and trims each table. NewGame hands out a GameData
 * with the next id and the top distance score. UpdateScore feeds that run's values into the score
 * tables, which keep at most two rows, ranked by version code and then by score, both descending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
namespace GameModel 
{ 
    /// <summary>
    /// State of a single run; ScoreData matches its rows to a run through GameId, so every run
    /// needs its own id.
    /// </summary>
    [ProtoContract]
    public class GameData
    {
        /// <summary>
        /// The numbers in ProtoMember are the keys under which each field is stored, so changing
        /// one makes saved values for that field unreadable under the new key.
        /// </summary>
        [ProtoMember(100)]
        public int GameVersionCode;
        [ProtoMember(200)]
        public int GameId;
        [ProtoMember(300)]
        public GameType GameType;
        
        [ProtoMember(400)]
        public float Energy;
        [ProtoMember(500)]
        public float Distance;
        /// <summary>
        /// UpdateScore copies Distance into this field only while RespawnCount is zero. After the
        /// first respawn it keeps the last distance recorded before that.
        /// </summary>
        [ProtoMember(510)]
        public float PureDistance;
        [ProtoMember(520)]
        public int CollectedCoins;
        [ProtoMember(600)]
        public int RespawnCount;

        /// <summary>
        /// NewGame sets this to true when the distance table is empty, so a player's very first run
        /// already counts as a personal best.
        /// </summary>
        [ProtoMember(700)]
        public bool PersonalBestScoreReached;
        /// <summary>
        /// This field is assigned through the internal constructor from the best score known
        /// when the run starts, and by the serializer when a saved run is read back.
        /// </summary>
        [ProtoMember(710)]
        public float PersonalBestScore;
        
        /// <summary>
        /// Leaves every field at its default value.
        /// </summary>
        public GameData() { }
        /// <summary>
        /// Starts a run with all counters and distances at zero; only NewGame in this class calls
        /// it.
        /// </summary>
        internal GameData(int gameVersionCode, int gameId, GameType gameType, bool personalBestScoreReached, float personalBestScore)
        {
            GameId = gameId;
            GameVersionCode = gameVersionCode;
            GameType = gameType;
            Energy = 0;
            Distance = 0;
            PureDistance = 0;
            CollectedCoins = 0;
            RespawnCount = 0;
            PersonalBestScoreReached = personalBestScoreReached;
            PersonalBestScore = personalBestScore;
        }
    }
    
    /// <summary>
    /// Per-game-type progress; the constructor creates both dictionaries so lookups on a new
    /// instance find empty tables rather than null.
    /// </summary>
    [ProtoContract]
    public class GameTypeData
    {
        [ProtoMember(100)]
        public int VersionCode;
        [ProtoMember(200)]
        public Dictionary<SkillType, int> Skills;
        [ProtoMember(300)]
        public int Day;
        [ProtoMember(310)]
        public int SelectableDay;
        [ProtoMember(320)]
        public int CurrentDay;
        [ProtoMember(401)]
        public double Money;
        [ProtoMember(500)]
        public Dictionary<TutorialType, bool> CompletedTutorials;
        
        public GameTypeData()
        {
            Skills = new Dictionary<SkillType, int>();
            CompletedTutorials = new Dictionary<TutorialType, bool>();
        }
    }
    
    [ProtoContract]
    public class PlayerModel
    {
        /// <summary>
        /// Written into VersionCode of a fresh profile.
        /// </summary>
        public const int SerialVersionCode = 1;
        
        /// <summary>
        /// Stamped into each new GameData and copied from there into its ScoreRows, where higher
        /// codes rank first.
        /// </summary>
        public const int GameDataVersionCode = 1;
        public const int GameTypeVersionCode = 1;
        
        [ProtoMember(100)]
        public int VersionCode;
        
        /// <summary>
        /// NewGame increments this before use, so the first run gets id 1 and later runs get
        /// distinct ids.
        /// </summary>
        [ProtoMember(200)]
        public int GameIdCycle;
        
        [ProtoMember(300)]
        public Dictionary<SkillType, int> Skills;

        [ProtoMember(400)] 
        public Dictionary<TutorialType, bool> CompletedTutorials;
        
        [ProtoMember(500)]
        public int CurrencyMain;
        [ProtoMember(505)]
        public int CurrencyMainLifetime;
        [ProtoMember(510)]
        public int CurrencyGreater;
        
        [ProtoMember(520)]
        public PowerUpType SelectedPowerUp;
        [ProtoMember(522)]
        public Dictionary<PowerUpType, int> PowerUpCharges;
        
        [ProtoMember(530)]
        public Dictionary<PowerUpType, bool> PurchasedPowerUp;

        [ProtoMember(10000)]
        public GameData Game;
        
       
        [ProtoMember(10100)]
        public ScoreData DistanceScore;
        [ProtoMember(10200)]
        public ScoreData PureScore;
        [ProtoMember(10300)]
        public ScoreData PointsScore;
        [ProtoMember(10400)]
        public ScoreData HardcoreScore;

        [ProtoMember(11000)]
        public double LifetimeDistance;
        
        
        [ProtoMember(20000)]
        public bool MusicOn;
        [ProtoMember(20100)]
        public bool SoundOn;
        [ProtoMember(20150)]
        public bool MultiSampling;
        
        
        [ProtoMember(20200)]
        public int Code1;
        [ProtoMember(20201)]
        public int Code2;
        [ProtoMember(20202)]
        public int Code3;
        
        [ProtoMember(20300)]
        public int InterstitialRotation;
        
        [ProtoMember(30000)]
        public SocialData Social;

        /// <summary>
        /// Creates the four dictionaries but leaves the score tables and Social null;
        /// UpdateAfterDeserialization supplies those.
        /// </summary>
        public PlayerModel()
        {
            Skills = new Dictionary<SkillType, int>();
            CompletedTutorials = new Dictionary<TutorialType, bool>();
            PowerUpCharges = new Dictionary<PowerUpType, int>();
            PurchasedPowerUp = new Dictionary<PowerUpType, bool>();
        }
   
        /// <summary>
        /// Initial values for a fresh profile. With initializeNew false, every field keeps its
        /// default, including the dictionaries, which stay null.
        /// </summary>
        public PlayerModel(bool initializeNew)
        {
            if (!initializeNew) return;

            // Config bootstrap values
            CurrencyGreater = 5;
            CurrencyMain = 250;
            CurrencyMainLifetime = 250;
            // Base version
            VersionCode = SerialVersionCode;
            
            Skills = new Dictionary<SkillType, int>();
            CompletedTutorials = new Dictionary<TutorialType, bool>();

            MusicOn = true;
            SoundOn = true;
            MultiSampling = false;

            Game = null;
            
            DistanceScore = new ScoreData();
            PureScore = new ScoreData();
            PointsScore = new ScoreData();
            HardcoreScore = new ScoreData();
            Social = new SocialData();
            
            // Currency is also the one power-up that UpdateAfterDeserialization always marks as
            // purchased.
            SelectedPowerUp = PowerUpType.Currency;
            // These start empty; UpdateAfterDeserialization adds a zero charge and a false
            // purchase for every type in PowerUpTypeExt.All.
            PowerUpCharges = new Dictionary<PowerUpType, int>();
            PurchasedPowerUp = new Dictionary<PowerUpType, bool>();
        }

        /// <summary>
        /// Repairs a loaded profile in place. Existing charge and purchase values are kept, and
        /// only missing keys are added. The four score tables are created if absent and are
        /// re-sorted and trimmed to two rows.
        /// </summary>
        public void UpdateAfterDeserialization()
        {
            if (Social == null) Social = new SocialData();
            // Initialize powers
            foreach (var powerUpType in PowerUpTypeExt.All)
            {
                if (!PowerUpCharges.ContainsKey(powerUpType)) PowerUpCharges.Add(powerUpType, 0);
                if (!PurchasedPowerUp.ContainsKey(powerUpType)) PurchasedPowerUp.Add(powerUpType, false);
            }
            // This overrides any saved false, so Currency is always owned.
            PurchasedPowerUp[PowerUpType.Currency] = true;
            
            if (DistanceScore == null) DistanceScore = new ScoreData();
            DistanceScore.UpdateAfterDeserialization();
            if (PureScore == null) PureScore = new ScoreData();
            PureScore.UpdateAfterDeserialization();
            if (PointsScore == null) PointsScore = new ScoreData();
            PointsScore.UpdateAfterDeserialization();
            if (HardcoreScore == null) HardcoreScore = new ScoreData();
            HardcoreScore.UpdateAfterDeserialization();
        }

        /// <summary>
        /// Pushes the current run into the tables and returns its points. Example: Distance 1000.7
        /// and pointsCoeff 1.5 give 1501.05 in PointsScore and a return value of 1501. Repeated
        /// calls with the same run update that run's row instead of adding new ones. With no run,
        /// nothing changes and 0 is returned.
        /// </summary>
        public int UpdateScore(float pointsCoeff, bool isHardcore)
        {
            if (Game == null) return 0;
            
            DistanceScore.SetupMax(Game, Game.Distance);
            if (Game.RespawnCount == 0)
            {
                Game.PureDistance = Game.Distance;
            }
            PureScore.SetupMax(Game, Game.PureDistance);
            PointsScore.SetupMax(Game, Game.Distance * pointsCoeff);
            // The hardcore table only receives runs flagged as hardcore, and it records plain
            // distance.
            if (isHardcore) HardcoreScore.SetupMax(Game, Game.Distance);
            
            // The cast truncates toward zero, so fractional points are dropped.
            return (int)(Game.Distance * pointsCoeff);
        }

        /// <summary>
        /// Returns a new run but does not store it in Game. DistanceScore.Rows[0] is the top-ranked
        /// row, because SetupMax and UpdateAfterDeserialization keep the list sorted.
        /// </summary>
        public GameData NewGame(GameType gameType)
        {
            if (DistanceScore.Rows.Count > 0)
            {
                return new GameData(GameDataVersionCode, ++GameIdCycle, gameType, false, DistanceScore.Rows[0].Score);
            }
            else
            {
                return new GameData(GameDataVersionCode, ++GameIdCycle, gameType, true, 0);
            }
            
        }

        public int GetSkill(SkillType skillType)
        {
            int value;
            // A skill with no entry reads as level 0.
            return Skills.TryGetValue(skillType, out value) ? value : 0;
        }
        
        public bool IsTutorialCompleted(TutorialType tutorialType)
        {
            // A missing key and a stored false both count as not completed.
            return CompletedTutorials.ContainsKey(tutorialType) && CompletedTutorials[tutorialType];
        }
        
        /// <summary>
        /// Returns true only for Road paths where at least one of the six road tutorials is not
        /// completed; any other path gives false.
        /// </summary>
        public bool HasIncompletedTutorials(PathType pathType)
        {
            var hasIncompleted = !IsTutorialCompleted(TutorialType.RoadTurn) 
                                 || !IsTutorialCompleted(TutorialType.RoadJump)
                                 || !IsTutorialCompleted(TutorialType.RoadSlide)
                                 || !IsTutorialCompleted(TutorialType.RoadTilt)
                                 || !IsTutorialCompleted(TutorialType.RoadTap)
                                 || !IsTutorialCompleted(TutorialType.RoadDoubleTap)
                                 ;
            return pathType == PathType.Road && hasIncompleted;
        }
    }
    
    [ProtoContract]
    public class ScoreData
    {
        /// <summary>
        /// Each table keeps at most this many rows after every update.
        /// </summary>
        const int MaxCount = 2;
        
        [ProtoMember(100)]
        public List<ScoreRow> Rows;
        
        public ScoreData() { Rows = new List<ScoreRow>(); }

        /// <summary>
        /// Records a score for a run. If a row for the same GameId exists, that row is overwritten,
        /// whether the score is higher or lower. Otherwise a new row is inserted if it ranks high
        /// enough. Example: rows 500 and 300 with the same version. A new 200 ranks after 300 and
        /// is rejected. A new 400 is added, and after sorting and trimming the rows are 500 and
        /// 400.
        /// </summary>
        public void SetupMax(GameData gameData, float score)
        {
            // Scores of 0.1 or less are never recorded.
            if (score <= 0.1f) return;

            for (var i = 0; i < Rows.Count; i++)
            {
                if (Rows[i].GameId != gameData.GameId) continue;

                // Changes under 0.1 are ignored, and the row's date is left as it was.
                if (Math.Abs(Rows[i].Score - score) < 0.1f) return;

                Rows[i].Score = score;
                Rows[i].Date = DateTime.Now;
                Rows.Sort(ScoreRow.RowComparer);
                return;
            }
            
            Rows.Sort(ScoreRow.RowComparer);
            var row = new ScoreRow(gameData, score);
            
            // With CompareTo results of -1, 0 or 1, a value of 1 means the new row ranks after the
            // current last row. A tie is still added; the trim that follows then drops one of the
            // equal rows, and an unstable sort may pick either one.
            if (Rows.Count >= MaxCount && ScoreRow.RowComparer.Compare(row, Rows[Rows.Count - 1]) == 1) return;

            Rows.Add(row);
            Rows.Sort(ScoreRow.RowComparer);
            while (Rows.Count > MaxCount) Rows.RemoveAt(Rows.Count - 1);
        }
        
        /// <summary>
        /// Applies the same ordering and two-row limit to rows read from storage.
        /// </summary>
        public void UpdateAfterDeserialization()
        {
            Rows.Sort(ScoreRow.RowComparer);
            while (Rows.Count > MaxCount) Rows.RemoveAt(Rows.Count - 1);
        }
        
        public int Get()
        {
            // An absent or empty table reads as 0; otherwise the top score is truncated to an int.
            if (Rows == null || Rows.Count == 0) return 0;
            return (int)Rows[0].Score;
        }
    }
    
    [ProtoContract]
    public class ScoreRow
    {
        [ProtoMember(1)]
        public int GameVersionCode;
        [ProtoMember(100)]
        public int GameId;
        [ProtoMember(200)]
        public DateTime Date;
        [ProtoMember(300)]
        public float Score;
        
        public ScoreRow() { }
        /// <summary>
        /// Takes its version code and id from the run; Date is local time.
        /// </summary>
        public ScoreRow(GameData gameData, float score)
        {
            GameVersionCode = gameData.GameVersionCode;
            GameId = gameData.GameId;
            Date = DateTime.Now;
            Score = score;
        }
        
        public static readonly IComparer<ScoreRow> RowComparer = new Comparer();
        
        private class Comparer : IComparer<ScoreRow>
        {
            /// <summary>
            /// Orders rows by version code, highest first, and then by score, highest first. A
            /// version 2 row scoring 100 therefore ranks above a version 1 row scoring 900, and
            /// only the second comparison decides between rows of the same version.
            /// </summary>
            public int Compare(ScoreRow x, ScoreRow y)
            {
                var c = y.GameVersionCode.CompareTo(x.GameVersionCode);
                if (c != 0) return c;
                return y.Score.CompareTo(x.Score);
            }
        }
    }
    
    /// <summary>
    /// Flags and levels for rating, voting and sign-in prompts. A profile loaded without this data
    /// gets a fresh instance with every field false or zero.
    /// </summary>
    [ProtoContract]
    public class SocialData
    {
        [ProtoMember(200)]
        public bool RateApplication;
        [ProtoMember(400)]
        public bool DisabledVote;
        [ProtoMember(410)]
        public bool CastedVote;
        
        [ProtoMember(5000)]
        public int FacebookLoginRequestedLevel;
        [ProtoMember(5010)]
        public bool FacebookRequestsBlocked;
        [ProtoMember(5020)]
        public bool FacebookAutoLogin;
        
        [ProtoMember(5100)]
        public int GooglePlusRequestedLevel;
        [ProtoMember(5110)]
        public bool GooglePlusRequestsBlocked;
        [ProtoMember(5120)]
        public bool GooglePlusAutoLoginOnce;
        [ProtoMember(5130)]
        public bool GooglePlusAutoLogin;
        
        [ProtoMember(5200)]
        public int GameCenterRequestedLevel;
        [ProtoMember(5210)]
        public bool GameCenterRequestsBlocked;
        [ProtoMember(5220)]
        public bool GameCenterAutoLogin;

        [ProtoMember(10000)]
        public bool AllPowersUnlocked;
        
        [ProtoMember(10100)]
        public int PureDistanceUnlocked;
        [ProtoMember(10200)]
        public int LifetimeDistanceUnlocked;
        [ProtoMember(10300)]
        public int LifetimeCoinsUnlocked;
    }
    
    public static class PowerUpTypeExt
    {
        /// <summary>
        /// Leaves out None. UpdateAfterDeserialization only creates entries for the types listed
        /// here, so a new enum member needs adding to this list.
        /// </summary>
        public static readonly PowerUpType[] All = new[]
        {
            PowerUpType.Immunity,
            PowerUpType.Magnet,
            PowerUpType.CurrencyGreater,
            PowerUpType.Currency,
            PowerUpType.Energy,
            PowerUpType.Slow
        };
    }
    
    public static class TutorialTypeExt
    {
        /// <summary>
        /// The six road tutorials, without None.
        /// </summary>
        public static readonly TutorialType[] All = new[]
        {
            TutorialType.RoadTurn,
            TutorialType.RoadSlide,
            TutorialType.RoadJump,
            TutorialType.RoadTilt,
            TutorialType.RoadTap,
            TutorialType.RoadDoubleTap
        };
    }
    
    /// <summary>
    /// The stored number of a power-up is its enum value, including as a dictionary key, so
    /// renumbering would change which entry a saved profile maps to.
    /// </summary>
    public enum PowerUpType
    {
        None = 0,
        Immunity = 100,
        Magnet = 200,
        CurrencyGreater = 300,
        Currency = 400,
        Energy = 500,
        Slow = 600
    }

    /// <summary>
    /// Skill levels are saved under these numbers, and GetSkill returns 0 for any that have no
    /// entry.
    /// </summary>
    public enum SkillType
    {
        None = 0,
        CoinTypeDistance = 100,

        MagnetDuration = 200,
        
        ImmunityDuration = 300,
        
        PowerUpSpawn = 400,
        
        PowerPerCoin = 500,
        
        ReducedRespawnCost = 600,

        ScoreMultiplier = 700,

        SlowPercent = 800
    }

    public enum TutorialType
    {
        None = 0,
        RoadTurn = 100,
        RoadSlide = 200,
        RoadJump = 300,
        RoadTilt = 400,
        RoadTap = 500,
        RoadDoubleTap = 600
    }
    
    public enum GameType
    {
        Endless = 100
    }
    
    public enum PathType
    {
        None = 0,
        Road = 100
    }
}
