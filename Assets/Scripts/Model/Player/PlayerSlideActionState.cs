/*
 * Vertical state for a slide. On entry it computes the duration from distance and the level's
 * velocity, picks a random side and sound, and enables full rotation. Each frame it lowers the
 * model, drives the animation progress, and shows the side's dust effect between 20% and 80% of
 * the slide. When the time is up it returns to running, and a swipe up switches it to a jump.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public class PlayerSlideActionState : PlayerVerticalActionState
    {
        private float slideTime;
        private float elapsedTime;
        private bool slideLeft;

        public PlayerSlideActionState(PlayerController controller)
            : base(controller)
        {
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public override void PostInitialize()
        {
            // Duration is distance over velocity: 6 units at 12 per second gives 0.5 s.
            slideTime = controller.SlideDistance / controller.Level.RawVelocity;
            controller.Animator.SetBool(controller.AnimIdSlide, true);
            // One random side picks both the mirrored animation and the matching particle effect
            // later on.
            slideLeft = UnityEngine.Random.value > 0.5f;
            controller.Animator.SetBool(controller.AnimIdSlideMirror, slideLeft);
            controller.Animator.SetFloat(controller.AnimIdSlideRelative, 0);
            controller.TrueRotation = true;

            Assets.Scripts.Runtime.Sounds.PlaySound(UnityEngine.Random.value <= 0.5f ? "Slide1" : "Slide2");
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public override void Destroy()
        {
            // Undoes the rotation flag and stops both effects, in case the slide ends before the
            // 80% point.
            controller.TrueRotation = false;
            controller.SlideEffectLeft.Stop(true);
            controller.SlideEffectRight.Stop(true);
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public override void Update(float deltaTime)
        {
            controller.ModelTransform.localPosition =
                Vector3.Lerp(controller.ModelTransform.localPosition, new Vector3(0f, -0.1f, 0f), 5f * deltaTime);

            // Comparing the ratios before and after the step fires each effect change once, on the
            // frame its threshold is crossed.
            var prevRatio = elapsedTime / slideTime;
            elapsedTime += deltaTime;
            var currentRatio = elapsedTime / slideTime;

            if (prevRatio < 0.2f && currentRatio >= 0.2f)
            {
                if (slideLeft)
                {
                    controller.SlideEffectLeft.Play(true);
                }
                else
                {
                    controller.SlideEffectRight.Play(true);
                }
            }
            if (prevRatio < 0.8f && currentRatio >= 0.8f)
            {
                controller.SlideEffectLeft.Stop(true);
                controller.SlideEffectRight.Stop(true);
            }

            // The end is checked before the animator update, so the last value written stays below
            // 1.
            if (elapsedTime >= slideTime)
            {
                controller.SetVerticalActionState(new PlayerRunVerticalActionState(controller));
                return;
            }

            controller.Animator.SetFloat(controller.AnimIdSlideRelative, currentRatio);

            // Only SwipeUp interrupts a slide; other motions stay in MotionType.
            switch (controller.MotionType)
            {
                case Assets.Scripts.Model.Common.UserMotionType.SwipeUp:
                    controller.MotionType = Assets.Scripts.Model.Common.UserMotionType.None;
                    controller.SetVerticalActionState(new JumpVerticalActionState(controller));
                    break;
            }
        }
    }
}
