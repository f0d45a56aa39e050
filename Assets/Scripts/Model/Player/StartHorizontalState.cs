/*
 * Resets the player for the start of a run or a respawn, then waits until the model has turned
 * back to identity rotation and the level is running before switching to the tutorial or the
 * regular run state. PostInitialize restores animator flags, positions, particles and effects,
 * shows the saved selected power-up icon and derives magnet, energy, slow and boost values from
 * saved skill points. Collision callbacks do nothing while this state is active.
 */
using Assets.Scripts.Model.Common;
using UnityEngine;
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using GameModel;
using Constants = Assets.Scripts.Model.Common.Constants;

namespace Assets.Scripts.Model.Player
{
    public class StartHorizontalState : PlayerHorizontalActionState
    {
        /// <summary>
        /// When false, the camera keeps its current rotation.
        /// </summary>
        private readonly bool restoreCamera;
        /// <summary>
        /// Chooses the animator entry state: Moving for a respawn, Initial State otherwise.
        /// </summary>
        private readonly bool isRespawn;

        public StartHorizontalState(PlayerController controller, bool restoreCamera, bool isRespawn) : base(controller)
        {
            this.restoreCamera = restoreCamera;
            this.isRespawn = isRespawn;
        }

        public override void PostInitialize()
        {
            // Positioning Model and Shadow to initial place
            controller.ModelRoot.SetActive(true);
            controller.ShadowRoot.SetActive(true);

            // Reset animation state
            controller.Animator.SetFloat(controller.AnimIdHorizontalVelocity, 0);
            controller.Animator.SetFloat(controller.AnimIdVerticalVelocity, 0);
            controller.Animator.SetBool(controller.AnimIdJump, false);
            controller.Animator.SetBool(controller.AnimIdSlide, false);
            controller.Animator.SetFloat(controller.AnimIdStrafe, 0);
            controller.Animator.SetBool("Fall Back", false);
            // Normalized time 0 restarts the chosen state from its first frame.
            controller.Animator.Play(isRespawn ? "Moving" : "Initial State", -1, 0);

            // Repositioning main character
            controller.RootTransform.position = Constants.InitialPosition;
            controller.ShadowTransform.localPosition = Constants.ShadowPosition;

            // Rotate camera to the initial position
            if (restoreCamera) controller.CameraTransform.rotation = Quaternion.identity;

            // Clear particles
            controller.BodyExplosion.Clear(true);
            controller.BodyExplosion.Stop(true);
            controller.BodyBurned.Clear(true);
            controller.BodyBurned.Stop(true);

            // Deactivate all effects
            foreach (GameObject immunityEffect in controller.ImmunityEffect)
            {
                immunityEffect.SetActive(false);
            }
            // Zeroing the timers ends any immunity or magnet carried over from the previous run.
            controller.ImmuneTime = 0;
            controller.MagnetTime = 0;
            controller.MagnetRoot.SetActive(false);
            controller.TutorialMenuBinding.Deactivate();

            PlayerModel playerModel = SerializationHelper.PlayerModel;

            // setup power-ups icons
            controller.SelectedPowerUp = playerModel.SelectedPowerUp;
            // Only the icon whose Type matches the saved selection stays active.
            foreach (PowerIconBinding binding in controller.MainMenuBinding.PowerIcons)
            {
                binding.Icon.SetActive(binding.Type == controller.SelectedPowerUp);
            }

            SetupSkillValues(playerModel);
        }

        private void SetupSkillValues(PlayerModel playerModel)
        {
            // Each value is BaseValue plus the entry for the last bought point, at index points
            // minus 1; zero points uses BaseValue alone. Example: base 5, two points,
            // PerPointValues[1] = 3 gives a magnet time of 8.
            SkillBinding magnetBinding = controller.MapSkills[SkillType.MagnetDuration];
            int magnetSkill = playerModel.GetSkill(SkillType.MagnetDuration);
            controller.MaxMagnetTime = magnetBinding.BaseValue + (magnetSkill > 0 ? magnetBinding.PerPointValues[magnetSkill - 1] : 0);
            Debug.Log("MaxMagnetTime: " + controller.MaxMagnetTime + " @" + magnetSkill);

            int energySkill = playerModel.GetSkill(SkillType.PowerPerCoin);
            SkillBinding energyBinding = controller.MapSkills[SkillType.PowerPerCoin];
            // Here the per-point entry is a multiplier bonus: base 2 with an entry of 0.5 gives 2
            // × 1.5 = 3 energy per pick.
            controller.EnergyPerPick = energyBinding.BaseValue * (1 + (energySkill > 0 ? energyBinding.PerPointValues[energySkill - 1] : 0));
            Debug.Log("EnergyPerPick: " + controller.EnergyPerPick + " @" + energySkill);

            int slowSkill = playerModel.GetSkill(SkillType.SlowPercent);
            SkillBinding slowBinding = controller.MapSkills[SkillType.SlowPercent];
            controller.SlowFactor = slowBinding.BaseValue + (slowSkill > 0 ? slowBinding.PerPointValues[slowSkill - 1] : 0);
            Debug.Log("SlowFactor: " + controller.SlowFactor + " @" + slowSkill);

            int boostSkill = playerModel.GetSkill(SkillType.ImmunityDuration);
            SkillBinding velocityBinding = controller.MapSkills[SkillType.ImmunityDuration];
            controller.MaxVelocityBoostTime = velocityBinding.BaseValue + (boostSkill > 0 ? velocityBinding.PerPointValues[boostSkill - 1] : 0);
            Debug.Log("MaxVelocityBoostTime: " + controller.MaxVelocityBoostTime + " @" + boostSkill);
        }

        public override void Update(float deltaTime)
        {
            // Rotate model toward initial rotation
            controller.ModelTransform.localRotation = Quaternion.RotateTowards(controller.ModelTransform.localRotation, Quaternion.identity, 500 * deltaTime);

            // Until the rotation is done and the level runs, the state keeps waiting here each
            // frame.
            if (!IsReady || !controller.Level.IsRunning)
                return;

            // End of state
            controller.ModelTransform.localRotation = Quaternion.identity;
            controller.MotionType = UserMotionType.None;

            bool insideTutorial = controller.Level.Model.IsInsideTutorial();

            controller.SetHorizontalActionState(insideTutorial ? 
                new TutorialRunHorizontalActionState(controller) : 
                (PlayerHorizontalActionState)new RunHorizontalActionState(controller));
        }

        /// <summary>
        /// RotateTowards lands exactly on identity once within one step, so this check passes when
        /// the rotation completes.
        /// </summary>
        public override bool IsReady { get { return Vector3.Distance(controller.ModelTransform.localEulerAngles, Quaternion.identity.eulerAngles) <= .1f; } }

        /// <summary>
        /// Empty overrides: abyss, obstacle, knives and fire hits have no effect while starting.
        /// </summary>
        public override void AbyssCollision(Vector3 position) { }

        public override void ObstacleCollision() { }

        public override void KnivesCollision() { }

        public override void FireCollision() { }
    }
}
