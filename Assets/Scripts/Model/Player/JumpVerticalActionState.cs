/*
 * Drives a jump. PostInitialize fixes the duration as JumpDistance over the level's raw velocity,
 * records the start height and starts the jump animation and sound. Each Update advances time,
 * eases the model back to its standard local position and applies the arc. The root height follows
 * a sine scaled by reactivity and clamped to JumpHeight, and the shadow moves down by the same
 * amount. At the end the root returns to its start height and the running state takes over.
 */
using Assets.Scripts.Model.Common;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public class JumpVerticalActionState : PlayerVerticalActionState
    {
        private float jumpTime, elapsedTime;
        private float startHeight;
        private float reactivity;
        private bool landingSoundPlayed;

        public JumpVerticalActionState(PlayerController controller)
            : base(controller)
        {
        }

        public override void PostInitialize()
        {
            // For example, a JumpDistance of 6 at a velocity of 12 gives a 0.5 second jump.
            jumpTime = controller.JumpDistance / controller.Level.RawVelocity;
            reactivity = controller.JumpReactivity;
            startHeight = controller.RootTransform.position.y;

            controller.Animator.SetBool(controller.AnimIdJump, true);
            controller.Animator.SetBool(controller.AnimIdSlide, false);
            Sounds.PlaySound(Random.value <= 0.5f ? "Jump1" : "Jump2");
        }

        public override void Update(float deltaTime)
        {
            elapsedTime += deltaTime;
            controller.ModelTransform.localPosition = Vector3.Lerp(controller.ModelTransform.localPosition, Constants.ModelPosition, 5 * deltaTime);

            UpdateTransform();
        }

        private bool UpdateTransform()
        {
            Vector3 position = controller.RootTransform.position;

            // Plays the landing sound 0.1 seconds early; PlayLandingSound's flag keeps it to once
            // per jump.
            if (!landingSoundPlayed && jumpTime - elapsedTime <= 0.1f)
                PlayLandingSound();

            if (elapsedTime >= jumpTime)
            {
                controller.RootTransform.position = new Vector3(position.x, startHeight, position.z);
                controller.SetVerticalActionState(new PlayerRunVerticalActionState(controller));
                PlayLandingSound();
                return true;
            }

            // The shadow offset mirrors the root's rise, so the shadow stays at the start height.
            Vector3 shadowPosition = new Vector3(0, -controller.JumpHeight * Mathf.Clamp01(reactivity * Mathf.Sin(Mathf.Lerp(0, Mathf.PI, elapsedTime / jumpTime))) + Constants.ShadowPosition.y, Constants.ShadowPosition.z);
            controller.ShadowTransform.localPosition = shadowPosition;

            // Goes from 1 at takeoff to -1 at landing.
            var verticalVelocity = Mathf.Cos(Mathf.Lerp(0, Mathf.PI, elapsedTime / jumpTime));
            controller.Animator.SetFloat(controller.AnimIdVerticalVelocity, verticalVelocity);

            // Clamping flattens the top when reactivity exceeds 1. With reactivity 2, full height
            // is reached at one sixth of the jump and held until five sixths.
            float y = startHeight + controller.JumpHeight * Mathf.Clamp01(reactivity * Mathf.Sin(Mathf.Lerp(0, Mathf.PI, elapsedTime / jumpTime)));
            controller.RootTransform.position = new Vector3(position.x, y, position.z);

            return false;
        }

        private void PlayLandingSound()
        {
            if (!landingSoundPlayed)
                Sounds.PlaySound("Land");
            landingSoundPlayed = true;
        }
    }
}
