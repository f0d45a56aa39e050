/*
 * Central MonoBehaviour for the runner. Each frame it polls touches and routes them to a
 * per-finger input state, which writes swipes into MotionType; the vertical action state reads
 * that field in its Update. Horizontal and vertical action states are swapped through
 * SetHorizontalActionState and SetVerticalActionState, and the horizontal one decides readiness,
 * game over and tutorial mode. The controller also handles trigger contacts with coins, power-ups
 * and traps, and runs the energy, cooldown, magnet, immunity and coin-sound timers. Currency and
 * energy are written into the shared SerializationHelper.PlayerModel. Awake builds the lookup
 * tables, and StartNewGame resets the timers and the input and action states.
 */
using System.Collections.Generic;
using GameModel;

namespace Assets.Scripts.Model.Player
{
    public class PlayerController : UnityEngine.MonoBehaviour
    {
        public Assets.Scripts.Model.Level.LevelController Level;
        public Assets.Scripts.Model.Common.CameraRepeater CameraRepeater;
        public float JumpDistance;
        public float JumpHeight;
        public float JumpReactivity;
        public float SlideDistance;
        public UnityEngine.ParticleSystem SlideEffectLeft;
        public UnityEngine.ParticleSystem SlideEffectRight;
        public UnityEngine.ParticleSystem BodyExplosion;
        public UnityEngine.ParticleSystem BodyBurned;
        public UnityEngine.GameObject[] ImmunityEffect;
        public UnityEngine.ParticleSystem PickUpEffect;
        public float TurnMotionDistance;
        public UnityEngine.Transform ModelTransform;
        public UnityEngine.Transform ShadowTransform;
        public UnityEngine.Animator Animator;
        public UnityEngine.GameObject ModelRoot;
        public UnityEngine.GameObject ShadowRoot;
        public UnityEngine.GameObject MagnetRoot;

        public float MaxEnergy;

        public string SpritePowerFill;
        public string SpritePowerFull;
        public string SpritePowerCooldown;
        public float PowerFillAmount;

        public SkillBinding[] Skills;
        public PowerUpBinding[] Powers;

        public Assets.Scripts.Runtime.GameMenuBinding GameMenuBinding;
        public Assets.Scripts.Runtime.TutorialMenuBinding TutorialMenuBinding;
        public Assets.Scripts.Runtime.MainMenuBinding MainMenuBinding;

        /// <summary>
        /// Latest swipe recognized by a touch state. The run and slide states consume SwipeUp and
        /// SwipeDown by setting it back to None.
        /// </summary>
        [UnityEngine.HideInInspector]
        public Assets.Scripts.Model.Common.UserMotionType MotionType;
        /// <summary>
        /// Set to Tap by every touch-down, before any swipe is known.
        /// </summary>
        [UnityEngine.HideInInspector]
        public Assets.Scripts.Model.Common.UserMotionType SecondaryMotionType;
        /// <summary>
        /// Finger and screen position of the latest touch event that a touch state published.
        /// </summary>
        [UnityEngine.HideInInspector]
        public int MotionFinger;
        [UnityEngine.HideInInspector]
        public UnityEngine.Vector3 MotionPosition;
        [UnityEngine.HideInInspector]
        public UnityEngine.Transform RootTransform;
        [UnityEngine.HideInInspector]
        public UnityEngine.Transform CameraTransform;
        [UnityEngine.HideInInspector]
        public float HorizontalOffset;

        /// <summary>
        /// Animator parameter hashes filled in Awake, so states set parameters by id instead of by
        /// string.
        /// </summary>
        [UnityEngine.HideInInspector]
        public int AnimIdHorizontalVelocity;
        [UnityEngine.HideInInspector]
        public int AnimIdVerticalVelocity;
        [UnityEngine.HideInInspector]
        public int AnimIdJump;
        [UnityEngine.HideInInspector]
        public int AnimIdSlide;
        [UnityEngine.HideInInspector]
        public int AnimIdSlideRelative;
        [UnityEngine.HideInInspector]
        public int AnimIdSlideMirror;
        [UnityEngine.HideInInspector]
        public int AnimIdStrafe;

        /// <summary>
        /// When false, ApplyRotation zeroes the root's pitch and roll and turns it only around y.
        /// The slide state sets it true while it runs.
        /// </summary>
        [UnityEngine.HideInInspector]
        public bool TrueRotation;
        /// <summary>
        /// Remaining immunity in seconds. While it is positive, trap triggers and crossroad
        /// failures are ignored.
        /// </summary>
        [UnityEngine.HideInInspector]
        public float ImmuneTime;
        /// <summary>
        /// Remaining magnet seconds. While positive, picked coins start the magnet movement and
        /// MagnetRoot stays active.
        /// </summary>
        [UnityEngine.HideInInspector]
        public float MagnetTime;
        /// <summary>
        /// Full magnet duration: it is scaled for a Magnet activation and returned as that power's
        /// cooldown.
        /// </summary>
        [UnityEngine.HideInInspector]
        public float MaxMagnetTime;
        [UnityEngine.HideInInspector]
        public float MaxVelocityBoostTime;

        [UnityEngine.HideInInspector]
        public float EnergyPerPick;
        [UnityEngine.HideInInspector]
        public float SlowFactor;
        /// <summary>
        /// Power-up that a full-energy double tap activates.
        /// </summary>
        [UnityEngine.HideInInspector]
        public PowerUpType SelectedPowerUp;

        [UnityEngine.HideInInspector]
        public Dictionary<SkillType, SkillBinding> MapSkills;
        [UnityEngine.HideInInspector]
        public Dictionary<PowerUpType, PowerUpBinding> MapPowers;
        /// <summary>
        /// Count of actions done per tutorial type. Awake pre-fills every type with 0.
        /// </summary>
        [UnityEngine.HideInInspector]
        public Dictionary<TutorialType, int> TutorialActions;

        private PlayerHorizontalActionState horizontalActionState;
        private PlayerVerticalActionState verticalActionState;
        /// <summary>
        /// Input states keyed by Unity fingerId, so simultaneous fingers are tracked independently.
        /// </summary>
        private Dictionary<int, PlayerInputState> inputStates;
        private UISprite spriteEnergy;
        /// <summary>
        /// Cooldown counts down from powerCooldownFull. While it is positive, energy gain is
        /// blocked and the indicator shows the remaining fraction.
        /// </summary>
        private float powerCooldown;
        private float powerCooldownFull;
        /// <summary>
        /// Coin streak: each pickup restarts a 2 s window and raises a counter that lifts the coin
        /// pitch. The counter returns to 0 once the window lapses.
        /// </summary>
        private float coinSoundDuration;
        private float coinSoundPitchCount;

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        private void Awake()
        {
            // Hashes are computed once; if a name differs from the Animator's parameter name, that
            // parameter is not found.
            AnimIdHorizontalVelocity = UnityEngine.Animator.StringToHash("Horizontal Velocity");
            AnimIdVerticalVelocity = UnityEngine.Animator.StringToHash("Vertical Velocity");
            AnimIdJump = UnityEngine.Animator.StringToHash("Jump");
            AnimIdSlide = UnityEngine.Animator.StringToHash("Slide");
            AnimIdSlideRelative = UnityEngine.Animator.StringToHash("Relative Slide");
            AnimIdSlideMirror = UnityEngine.Animator.StringToHash("Mirror Slide");
            AnimIdStrafe = UnityEngine.Animator.StringToHash("Strafe");

            RootTransform = transform;
            CameraTransform = CameraRepeater.transform;

            // Keeps any dictionary that ResetInput already created rather than discarding its
            // entries.
            inputStates = inputStates ?? new Dictionary<int, PlayerInputState>();

            spriteEnergy = GameMenuBinding.SpritePower;

            // map skills

            MapSkills = new Dictionary<SkillType, SkillBinding>();
            foreach (var skill in Skills)
            {
                // Each skill must have exactly five points with one value and one cost per point.
                // Mismatches are only logged, so the arrays are still used as given.
                if (skill.Max != 5)
                {
                    UnityEngine.Debug.LogError(skill.Type + " Max != 5");
                }
                if (skill.PerPointValues.Length != skill.Max || skill.PerPointCost.Length != skill.Max)
                {
                    UnityEngine.Debug.LogError(skill.Type + " Per Point != Max");
                }
                // Dictionary.Add throws on a repeated key, so each SkillType may appear only once
                // in Skills; the same holds for Powers below.
                MapSkills.Add(skill.Type, skill);
            }

            // map power ups

            MapPowers = new Dictionary<PowerUpType, PowerUpBinding>();
            foreach (var powerUp in Powers)
            {
                MapPowers.Add(powerUp.Type, powerUp);
            }

            // init tutorial actions

            TutorialActions = new Dictionary<TutorialType, int>();
            // Every tutorial type starts at zero, so IncrementTutorialAction normally takes its
            // update branch.
            foreach (var type in TutorialTypeExt.All)
            {
                TutorialActions.Add(type, 0);
            }
        }

        private void Update()
        {
            // Input is handled before the zero-delta check, so touches are still tracked while
            // timeScale is 0.
            ProcessInput();

            if (UnityEngine.Time.deltaTime <= 0)
            {
                return;
            }

            // The smoothed delta drives every action state and timer below.
            var deltaTime = UnityEngine.Time.smoothDeltaTime;

            // update vertical and horizontal states
            if (horizontalActionState != null)
            {
                horizontalActionState.Update(deltaTime);
            }
            if (verticalActionState != null)
            {
                verticalActionState.Update(deltaTime);
            }

            // update power ups and boosts
            UpdateImmunityEffect(deltaTime);
            UpdateMagnetEffect(deltaTime);

            if (powerCooldown > 0)
            {
                // The cooldown may end slightly below zero; all checks use > 0, so that counts as
                // finished.
                powerCooldown -= deltaTime;
            }

            UpdatePowerIndicator();

            if (coinSoundDuration > 0)
            {
                coinSoundDuration -= deltaTime;
                // The pitch counter resets only after 2 s without a pickup.
                if (coinSoundDuration <= 0)
                {
                    coinSoundPitchCount = 0;
                }
            }
        }

        private void ProcessInput()
        {
            if (IsGameOver)
            {
                return;
            }

            // Stationary touches are ignored. Canceled is handled like Ended, so a finger's state
            // still gets a touch-up when the OS cancels the touch.
            for (var i = 0; i < UnityEngine.Input.touchCount; i++)
            {
                var touch = UnityEngine.Input.GetTouch(i);
                var finger = touch.fingerId;
                switch (touch.phase)
                {
                    case UnityEngine.TouchPhase.Began:
                        OnTouchDown(touch.position, finger);
                        break;
                    case UnityEngine.TouchPhase.Moved:
                        OnTouchMove(touch.position, finger);
                        break;
                    case UnityEngine.TouchPhase.Canceled:
                    case UnityEngine.TouchPhase.Ended:
                        OnTouchUp(touch.position, finger);
                        break;
                }
            }
        }

        private void UpdatePowerIndicator()
        {
            // Skipped when no energy sprite is bound or no game data exists yet.
            if (!spriteEnergy || Assets.Scripts.Helper.SerializationHelper.PlayerModel.Game == null)
            {
                return;
            }
            // Height lerps from 2 to PowerFillAmount by the remaining cooldown fraction during
            // cooldown, otherwise by the energy fraction. For example, energy 30 of 60 with
            // PowerFillAmount 100 gives Lerp(2, 100, 0.5) = 51.
            spriteEnergy.height = UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Lerp(2f, PowerFillAmount,
                powerCooldown > 0 ? powerCooldown / powerCooldownFull : Assets.Scripts.Helper.SerializationHelper.PlayerModel.Game.Energy / MaxEnergy));
            // The cooldown sprite wins. Otherwise the full sprite shows when energy is within 0.01
            // of MaxEnergy, the same tolerance OnDoubleTap uses.
            spriteEnergy.spriteName = powerCooldown > 0 ? SpritePowerCooldown
                : UnityEngine.Mathf.Abs(Assets.Scripts.Helper.SerializationHelper.PlayerModel.Game.Energy - MaxEnergy) < 0.01f ? SpritePowerFull : SpritePowerFill;
        }

        private void UpdateMagnetEffect(float deltaTime)
        {
            if (MagnetTime <= 0)
            {
                return;
            }
            MagnetTime -= deltaTime;
            // MagnetRoot is hidden only on the frame the timer crosses zero; after that the early
            // return skips this block.
            if (MagnetTime <= 0)
            {
                MagnetRoot.SetActive(false);
            }
        }

        private void UpdateImmunityEffect(float deltaTime)
        {
            if (ImmuneTime <= 0)
            {
                return;
            }

            ImmuneTime -= deltaTime;
            // The three effect objects turn off in order as time drops below 5 s, 1.5 s and 0. At
            // 3 s, for example, only entries 1 and 2 are active. All stay hidden in the tutorial,
            // and at least three entries are required.
            ImmunityEffect[0].SetActive(!IsTutorial && ImmuneTime > 5f);
            ImmunityEffect[1].SetActive(!IsTutorial && ImmuneTime > 1.5f);
            ImmunityEffect[2].SetActive(!IsTutorial && ImmuneTime > 0f);
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public void SetInputState(PlayerInputState state, int finger)
        {
            // Overwrites or adds the state for that finger; input states call this to move
            // themselves on.
            inputStates[finger] = state;
        }

        public void SetHorizontalActionState(PlayerHorizontalActionState state)
        {
            Assets.Scripts.Model.Common.GenericState.SwitchState(ref horizontalActionState, state);
        }

        public void SetVerticalActionState(PlayerVerticalActionState state)
        {
            Assets.Scripts.Model.Common.GenericState.SwitchState(ref verticalActionState, state);
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public void ApplyRotation(float deltaTime)
        {
            var direction = Level.Model.Destination;
            // LookRotation needs a non-zero direction, so a near-zero destination leaves every
            // rotation unchanged this frame.
            if (direction.magnitude <= 0.001f)
            {
                return;
            }

            var targetAngles = UnityEngine.Quaternion.LookRotation(direction).eulerAngles;
            var cameraAngles = CameraTransform.eulerAngles;
            // Camera yaw speed grows with the yaw gap: Lerp clamps t to 1, so the rate runs from 2
            // at 0° to 5 at 15° or more. A 7.5° gap gives 3.5.
            var camRot = UnityEngine.Mathf.Lerp(2f, 5f, UnityEngine.Mathf.Abs(UnityEngine.Mathf.DeltaAngle(targetAngles.y, cameraAngles.y)) / 15f);
            CameraTransform.eulerAngles = new UnityEngine.Vector3(
                UnityEngine.Mathf.LerpAngle(cameraAngles.x, targetAngles.x, 0.5f * deltaTime),
                UnityEngine.Mathf.LerpAngle(cameraAngles.y, targetAngles.y, camRot * deltaTime),
                0);

            // The root follows at rate 20, much faster than the camera.
            var angles = RootTransform.eulerAngles;
            RootTransform.eulerAngles = new UnityEngine.Vector3(
                (TrueRotation ? 1 : 0) * UnityEngine.Mathf.LerpAngle(angles.x, targetAngles.x, 20f * deltaTime),
                UnityEngine.Mathf.LerpAngle(angles.y, targetAngles.y, 20f * deltaTime),
                (TrueRotation ? 1 : 0) * UnityEngine.Mathf.LerpAngle(angles.z, targetAngles.z, 20f * deltaTime));

            // The shadow always follows all three axes, whatever TrueRotation is.
            var shadowAngles = ShadowTransform.eulerAngles;
            ShadowTransform.eulerAngles = new UnityEngine.Vector3(
                UnityEngine.Mathf.LerpAngle(shadowAngles.x, targetAngles.x, 20f * deltaTime),
                UnityEngine.Mathf.LerpAngle(shadowAngles.y, targetAngles.y, 20f * deltaTime),
                UnityEngine.Mathf.LerpAngle(shadowAngles.z, targetAngles.z, 20f * deltaTime));
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        private void EnsureIdleState(int finger)
        {
            // Creates an idle state the first time a fingerId is seen, so the indexer lookups
            // below always find an entry.
            if (!inputStates.ContainsKey(finger))
            {
                inputStates.Add(finger, new IdlePlayerInputState(this));
            }
        }

        private void OnTouchDown(UnityEngine.Vector2 pos, int finger)
        {
            EnsureIdleState(finger);
            // A touch-down over a UI object is not forwarded, so UI taps don't start swipes. Moves
            // and releases are still forwarded.
            if (UICamera.hoveredObject == null)
            {
                inputStates[finger].OnTouchDown(pos, finger);
            }
        }

        private void OnTouchUp(UnityEngine.Vector2 pos, int finger)
        {
            EnsureIdleState(finger);
            inputStates[finger].OnTouchUp(pos, finger);
        }

        private void OnTouchMove(UnityEngine.Vector2 pos, int finger)
        {
            EnsureIdleState(finger);
            inputStates[finger].OnTouchMove(pos, finger);
        }

        /// <summary>
        /// Lets outside code cancel a pending double-tap window on that finger.
        /// </summary>
        public void OnTapConsumed(int finger)
        {
            EnsureIdleState(finger);
            inputStates[finger].OnTapConsumed(finger);
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        private void OnTriggerEnter(UnityEngine.Collider col)
        {
            if (IsGameOver)
            {
                return;
            }

            var go = col.gameObject;
            var layer = go.layer;
            // Currency and energy are credited on contact; the magnet only chooses which movement
            // the coin starts.
            if (layer == Assets.Scripts.Model.Common.Constants.LayerPickUp)
            {
                var coin = col.GetComponent<Assets.Scripts.Model.Level.CoinModel>();
                if (MagnetTime > 0)
                {
                    coin.StartMovementMagnet();
                }
                else
                {
                    coin.StartMovementInterface();
                }
                AddCurrency(coin.Amount);
                AddEnergy(EnergyPerPick);

                coinSoundDuration = 2f;
                coinSoundPitchCount += 1;

                // Pitch rises with the streak and is capped at 1.5 from the 50th coin on. The 10th
                // coin, for example, plays at Lerp(0.25, 1.5, 0.2) = 0.5.
                Assets.Scripts.Runtime.Sounds.PlaySound("Coin", 0.25f, UnityEngine.Mathf.Lerp(0.25f, 1.5f, coinSoundPitchCount/50f));
            }
            else if (layer == Assets.Scripts.Model.Common.Constants.LayerPowerUp)
            {
                PickUpEffect.Clear(true);
                PickUpEffect.Play(true);
                col.GetComponent<PowerUpModel>().Apply();
            }

            // Pickups above still count while immune or before any horizontal state exists; only
            // the trap checks below are skipped.
            if (ImmuneTime > 0 || horizontalActionState == null)
            {
                return;
            }

            if (layer == Assets.Scripts.Model.Common.Constants.LayerTrapAbyss)
            {
                // World position of the abyss box's centre, found through the parent transform;
                // the cast requires the collider to be a BoxCollider.
                var pos = go.transform.parent.TransformPoint(go.transform.localPosition + ((UnityEngine.BoxCollider) col).center);
                horizontalActionState.AbyssCollision(pos);
            }
            else if (layer == Assets.Scripts.Model.Common.Constants.LayerTrapBottomKnives || layer == Assets.Scripts.Model.Common.Constants.LayerTrapSideKnives)
            {
                horizontalActionState.KnivesCollision();
            }
            else if (layer == Assets.Scripts.Model.Common.Constants.LayerTrapForwardObstacle)
            {
                horizontalActionState.ObstacleCollision();
            }
            else if (layer == Assets.Scripts.Model.Common.Constants.LayerTrapFire)
            {
                horizontalActionState.FireCollision();
            }
        }

        public bool OnCrossRoadsFail(UnityEngine.Vector3 fallPoint)
        {
            // Returns false when immunity absorbs the failure. Otherwise it returns true even if
            // no horizontal state is there to react.
            if (ImmuneTime > 0)
            {
                return false;
            }

            if (horizontalActionState != null)
            {
                horizontalActionState.ObstacleCollision();
            }
            return true;
        }

        public void OnCoin(Assets.Scripts.Model.Level.CoinModel coinModel)
        {
            // Credits a coin that arrives outside the trigger path, with the same currency and
            // energy as a triggered pickup but no sound or streak.
            AddCurrency(coinModel.Amount);
            AddEnergy(EnergyPerPick);
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public void StartNewGame()
        {
            // Clears the cooldown and coin-streak values. ImmuneTime, MagnetTime and
            // TutorialActions are not reset here.
            powerCooldown = 0;
            powerCooldownFull = 0;
            coinSoundDuration = 0f;
            coinSoundPitchCount = 0f;

            ResetInput();
            SetHorizontalActionState(new WaitForGameHorizontalState(this));
            SetVerticalActionState(new IdleVerticalState(this));
        }

        public void ResetInput()
        {
            inputStates = inputStates ?? new Dictionary<int, PlayerInputState>();

            // Keys are copied first, because assigning through the indexer while enumerating the
            // dictionary invalidates the enumerator.
            var keys = new List<int>();
            foreach (var kvp in inputStates)
            {
                keys.Add(kvp.Key);
            }

            foreach (var key in keys)
            {
                SetInputState(new IdlePlayerInputState(this), key);
            }
        }

        public void AddCurrency(int amount)
        {
            if (IsGameOver)
            {
                return;
            }

            // Adds to the persisted main balance, its lifetime total and this run's coin count;
            // nothing is saved here.
            var model = Assets.Scripts.Helper.SerializationHelper.PlayerModel;
            model.CurrencyMain += amount;
            model.CurrencyMainLifetime += amount;
            model.Game.CollectedCoins += amount;
        }
            
        public void AddEnergy(float amount)
        {
            // Energy does not build up during power cooldown or after game over.
            if (powerCooldown > 0 || IsGameOver)
            {
                return;
            }

            var data = Assets.Scripts.Helper.SerializationHelper.PlayerModel.Game;
            // Clamped at MaxEnergy. For example, 95 + 10 with a maximum of 100 gives exactly 100,
            // which OnDoubleTap's 0.01 check treats as full.
            data.Energy = UnityEngine.Mathf.Min(MaxEnergy, data.Energy + amount);
        }

        public float ApplyMagnetBoost(float time)
        {
            // Keeps the longer of the new and remaining time rather than adding them. It returns
            // the full MaxMagnetTime, which OnDoubleTap uses as the cooldown.
            MagnetTime = UnityEngine.Mathf.Max(time, MagnetTime);
            MagnetRoot.SetActive(true);

            return MaxMagnetTime;
        }

        public void OnDoubleTap()
        {
            var gameData = Assets.Scripts.Helper.SerializationHelper.PlayerModel.Game;
            // Acts only with full energy (within 0.01), a ready horizontal state and no game over.
            if (UnityEngine.Mathf.Abs(gameData.Energy - MaxEnergy) >= 0.01f || !IsReady || IsGameOver)
            {
                return;
            }

            if (IsTutorial)
            {
                TutorialMenuBinding.MapItems[Assets.Scripts.Runtime.TutorialKey.RoadDoubleTap].Deactivate(false);
                IncrementTutorialAction(TutorialType.RoadDoubleTap);
            }

            // Energy is spent first, then the cooldown is set to the duration the power returns,
            // so AddEnergy stays blocked until it runs out.
            gameData.Energy = 0;
            powerCooldownFull = powerCooldown = ActivatePowerUp(SelectedPowerUp, true);
        }

        public float ActivatePowerUp(PowerUpType type, bool doubleTap)
        {
            int charges;
            var powerUpCharges = Assets.Scripts.Helper.SerializationHelper.PlayerModel.PowerUpCharges;
            // With no entry for the type, charges stays 0 and no charge is spent.
            powerUpCharges.TryGetValue(type, out charges);

            // A charge is spent only on a double-tap activation, and it scales the effect by the
            // binding's Effect. For example, Effect 2 makes Currency give 100 instead of 50.
            var amplified = doubleTap && charges > 0;
            if (amplified)
            {
                powerUpCharges[type] = charges - 1;
            }
            var effectMultiplier = amplified ? MapPowers[type].Effect : 1;

            // The MapPowers lookup throws if the type has no entry in Powers.
            Assets.Scripts.Runtime.Sounds.PlaySound(MapPowers[type].SoundKey);

            // Each case returns the seconds OnDoubleTap uses as the cooldown length.
            switch (type)
            {
                case PowerUpType.CurrencyGreater:
                    Assets.Scripts.Helper.SerializationHelper.PlayerModel.CurrencyGreater += amplified ? 3 : 1; // set model property
                    Assets.Scripts.Helper.SerializationHelper.SaveGame(); // save change right away
                    return 2.5f; // just dummy value
                case PowerUpType.Immunity:
                    return Level.ApplyVelocityBoost(MaxVelocityBoostTime * effectMultiplier);
                case PowerUpType.Magnet:
                    return ApplyMagnetBoost(MaxMagnetTime * effectMultiplier);
                case PowerUpType.Currency:
                    AddCurrency(UnityEngine.Mathf.RoundToInt(50 * effectMultiplier)); // add directly to currency value, since score values are not visible until the end of the level
                    return 2.5f; // just dummy value
                case PowerUpType.Energy:
                    if (doubleTap) UnityEngine.Debug.LogError("activating energy power up by double tap is pointless");
                    AddEnergy(50 * EnergyPerPick);
                    return 0f;
                case PowerUpType.Slow:
                    Level.ReduceCurrentVelocity(SlowFactor * effectMultiplier);
                    return 2.5f; // just dummy value
                default:
                    throw new System.Exception("bad power up type: " + type);
            }
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public bool IsReady
        {
            // These three flags read false while no horizontal state has been set.
            get { return horizontalActionState != null && horizontalActionState.IsReady; }
        }

        public bool IsGameOver
        {
            get { return horizontalActionState != null && horizontalActionState.IsGameOver; }
        }

        public bool IsTutorial
        {
            get { return horizontalActionState != null && horizontalActionState.IsTutorial; }
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public void IncrementTutorialAction(TutorialType tutorialType)
        {
            int count;
            // Adds the type with a count of 1 if Awake's pre-fill did not include it.
            if (!TutorialActions.TryGetValue(tutorialType, out count))
            {
                TutorialActions.Add(tutorialType, 1);
            }
            else
            {
                TutorialActions[tutorialType] = count + 1;
            }
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public float GetScoreCoeff()
        {
            var level = Assets.Scripts.Helper.SerializationHelper.PlayerModel.GetSkill(SkillType.ScoreMultiplier);
            // Skill level n reads PerPointValues[n - 1], and level 0 gives 1. Level 2 with values
            // {0.1, 0.2, …}, for example, gives 1.2.
            return 1 + (level == 0 ? 0 : MapSkills[SkillType.ScoreMultiplier].PerPointValues[level - 1]);
        }
    }
}
