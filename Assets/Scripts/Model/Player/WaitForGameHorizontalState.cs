/*
 * Holds the player idle before a game begins: PostInitialize puts the character at the initial
 * position with root and model reset, turns the model to face backward along Z, starts the
 * animator on Moving, clears particles and zeroes all power-up effects and magnet time. Collisions
 * are ignored while waiting.
 */
using Assets.Scripts.Model.Common;
using UnityEngine;
using Constants = Assets.Scripts.Model.Common.Constants;

namespace Assets.Scripts.Model.Player
{
    public class WaitForGameHorizontalState : PlayerHorizontalActionState
    {
        public WaitForGameHorizontalState(PlayerController controller) : base(controller) { }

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
            controller.Animator.Play("Moving", -1, 0);

            // Repositioning main character
            controller.RootTransform.position = Constants.InitialPosition;
            // Unlike the start state, the root rotation is reset here too, undoing a previous
            // run's turns.
            controller.RootTransform.rotation = Quaternion.identity;
            controller.ShadowTransform.localPosition = Constants.ShadowPosition;
            // LookRotation(Vector3.back) turns the model 180 degrees about Y, which
            // StartHorizontalState's Update rotates back toward identity.
            controller.ModelTransform.localRotation = Quaternion.LookRotation(Vector3.back);
            controller.ModelTransform.localPosition = Vector3.zero;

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
            controller.ImmuneTime = 0;
            controller.MagnetTime = 0;
            controller.MagnetRoot.SetActive(false);
            // Magnet duration is cleared as well; StartHorizontalState recomputes it from skill
            // points.
            controller.MaxMagnetTime = 0;
            controller.TutorialMenuBinding.Deactivate();
        }

        public override void AbyssCollision(Vector3 position) { }

        public override void ObstacleCollision() { }

        public override void KnivesCollision() { }

        public override void FireCollision() { }
    }
}
