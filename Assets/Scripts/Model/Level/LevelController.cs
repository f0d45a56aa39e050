/*
 * Drives a run. Start builds object pools per environment, waits for pool loading, then begins the
 * first level in the initialize state. Each frame, Update passes Escape to the current state,
 * refreshes the distance and coin labels, and updates the state. Only while the state is running
 * does it accelerate toward MaxVelocity and apply any boost. Behaviour that differs between menus,
 * play, pause and game over lives in the current LevelState, which also filters Velocity and
 * RawVelocity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Model.Player;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
    public class LevelController : MonoBehaviour
    {
        public PlayerController Player;
        public CameraRepeater CameraRepeater;
        public Light EnvironmentLight;

        public EnvironmentSetup[] Environment;
        public GameObject[] WallLight;

        public float BaseVelocity;

        [NonSerialized]
        [HideInInspector]
        public float MaxVelocity;

        public float MaxVelocityNormal;

        public float MaxVelocityHardcore;


        [NonSerialized]
        [HideInInspector]
        public float Acceleration;

        public float AccelerationNormal;

        public float AccelerationHardcore;

        public float VelocityBoost;

        public StrategySetup[] Strategies;
        public StrategySetup StartStrategy;
        public CoinGenerator CoinGenerator;

        public Vector3 CameraMenuPosition;
        public Vector3 CameraMenuRotation;

        public Vector3 CameraGamePosition;
        public Vector3 CameraGameRotation;

        public GameMenuBinding GameMenuBinding;
        public PauseMenuBinding PauseMenuBinding;
        public MainMenuBinding MainMenuBinding;
        public GameServicesMenuBinding GameServicesBinding;

        [NonSerialized]
        [HideInInspector]
        public LevelModel Model;

        [NonSerialized]
        [HideInInspector]
        public int GameId;

        [NonSerialized]
        [HideInInspector]
        public float VelocityBoostTime;

        [NonSerialized]
        [HideInInspector]
        public bool IsHardcore;

        private Dictionary<string, PoolSetup> poolSetup;
        private LevelState state;
        private float velocity;
        private float maxVelocityBoostTime;
        private float velocityMultiplier;

        private int displayedCoins;
        private int displayedDistance;

        private IEnumerator Start()
        {
            Player.gameObject.SetActive(false);
            MainMenuBinding.PanelInitialize.SetActive(true);

            UIEventListener.Get(GameMenuBinding.ButtonPause).onClick = OnPauseClicked;
            poolSetup = new Dictionary<string, PoolSetup>();
            foreach (EnvironmentSetup e in Environment)
            {
                // Dictionary.Add throws on a repeated Name, so environment names must be unique.
                poolSetup.Add(e.Name, new PoolSetup(transform, e));
            }
            
            CoinGenerator.SetupPools(transform);

            Model = new LevelModel(this, poolSetup);

            // The coroutine yields a frame at a time until PoolSetup.LoadBarriers reaches zero.
            while (PoolSetup.LoadBarriers > 0)
            {
                yield return null;
            }

            for (int i = 0; i < 5; i++)
            {
                GC.Collect();
                yield return new WaitForSeconds(0.05f);
            }

            StartNewLevel();
            SetState(new InitializeGameLevelState(this));

            Player.gameObject.SetActive(true);
            Player.StartNewGame();

            MainMenuBinding.PanelInitialize.SetActive(false);
        }

        public void StartNewGame(bool autoRestart)
        {
            StartNewLevel();
            SetState(new MainMenuLevelState(this, autoRestart));
            Player.StartNewGame();
        }

        private void StartNewLevel()
        {
            // Both counters reset to zero, so Update rewrites each label on its first change.
            GameMenuBinding.LabelDistance.text = StringPool.GetScoreNumber(displayedCoins = 0);
            GameMenuBinding.LabelCoins.text = StringPool.GetScoreNumber(displayedDistance = 0);

            // Each level gets a fresh endless game record, saved at once.
            SerializationHelper.PlayerModel.Game = SerializationHelper.PlayerModel.NewGame(GameType.Endless);
            GameId = SerializationHelper.PlayerModel.Game.GameId;
            SerializationHelper.SaveGame();

            velocity = BaseVelocity;
            velocityMultiplier = 1f;
            VelocityBoostTime = 0f;

            CoinGenerator.Initialize(Player);

            Model.InitializePath();
            MainModel.ImmediateActivation();
        }

        private void Update()
        {
            if (state == null)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                state.OnBackPressed();
            }

            GameData gameData = SerializationHelper.PlayerModel.Game;

            // Labels are rewritten only when the rounded value changes, not every frame.
            if (displayedDistance != Mathf.RoundToInt(gameData.Distance))
            {
                GameMenuBinding.LabelDistance.text = StringPool.GetScoreNumber(
                    displayedDistance = Mathf.RoundToInt(gameData.Distance));
            }

            if (displayedCoins != gameData.CollectedCoins)
            {
                GameMenuBinding.LabelCoins.text = StringPool.GetScoreNumber(
                    displayedCoins = gameData.CollectedCoins);
            }

            // The smoothed frame time keeps speed from jumping on a single slow frame.
            float deltaTime = Time.smoothDeltaTime;

            state.Update(deltaTime);
            // States that are not running still get Update, but speed is left untouched.
            if (!state.IsRunning)
            {
                return;
            }

            if (!Model.IsInsideTutorial())
            {
                // Speed grows by Acceleration per second up to MaxVelocity and holds during the
                // tutorial; Acceleration 0.5 at 0.02 s per frame adds 0.01.
                velocity = Mathf.Min(MaxVelocity, velocity + Acceleration * deltaTime);
            }

            if (VelocityBoostTime > 0f)
            {
                // Energy is 5·sin(pi·x) clamped to 1, where x is the fraction of boost time left.
                // It ramps between 0 and full during roughly the first and last 6 percent of the
                // boost and stays full in between.
                float boostEnergy = Mathf.Clamp01(5f*Mathf.Sin(Mathf.Lerp(0f, Mathf.PI, VelocityBoostTime/maxVelocityBoostTime)));
                // At full energy, velocity times this multiplier equals the larger of MaxVelocity
                // and VelocityBoost.
                velocityMultiplier = Mathf.Lerp(1f, Mathf.Max(MaxVelocity, VelocityBoost) / velocity, boostEnergy);
                VelocityBoostTime -= deltaTime;
            }
            else
            {
                velocityMultiplier = 1f;
            }
        }

        public float Velocity
        {
            // The current state's filter times the boost multiplier; InterfaceLevelState
            // subclasses give zero.
            get { return state.TransformVelocity(velocity)*velocityMultiplier; }
        }

        public float RawVelocity
        {
            get { return state.TransformVelocity(velocity); }
        }

        public void ReduceCurrentVelocity(float percent)
        {
            // Removes a clamped fraction of the speed above base: base 10, speed 20 and percent
            // 0.7 give 10 + 10 * 0.3 = 13.
            velocity = BaseVelocity + (velocity - BaseVelocity)*(1f - Mathf.Clamp01(percent));
        }

        public float ApplyVelocityBoost(float time)
        {
            Player.ImmuneTime = Mathf.Max(Player.ImmuneTime, time);
            // The boost lasts two seconds less than immunity: time 5 with immunity 1 gives
            // immunity 5 and a 3 s boost. Immunity of 2 s or less leaves boost time at or below
            // zero, which Update treats as no boost.
            maxVelocityBoostTime = VelocityBoostTime = Player.ImmuneTime - 2f;
            return time;
        }

        public void SetState(LevelState levelState)
        {
            GenericState.SwitchState(ref state, levelState);
        }

        public void ReturnToState(LevelState levelState)
        {
            GenericState.ReturnToState(ref state, levelState);
        }

        public bool IsRunning
        {
            get { return state != null && state.IsRunning; }
        }

        public LevelState CreateGameOverState()
        {
            // Passes the current state so a respawn can return to it; tutorial runs use
            // auto-respawn.
            return new GameOverLevelState(this, state, Player.IsTutorial);
        }

        private void OnApplicationPause(bool pause)
        {
            // The pause is forwarded only when pausing, not when resuming.
            if (state != null && pause)
            {
                state.OnApplicationPaused();
            }
        }

        public LevelState CreatePauseState()
        {
            return new PauseLevelState(this, state);
        }

        private void OnPauseClicked(GameObject go)
        {
            if (state != null)
            {
                // The pause button goes through OnBackPressed, so it acts like Escape.
                state.OnBackPressed();
            }
        }

        public void OnSwitchToRoad()
        {   
            Model.OnSwitchToRoad();
        }
    }
}
