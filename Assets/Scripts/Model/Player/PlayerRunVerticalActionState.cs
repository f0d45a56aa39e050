/*
 * Vertical state for ordinary running. On entry it clears the jump and slide animator values and
 * resets the shadow. Each frame it holds the root at the initial height, or consumes a vertical
 * swipe to switch into a jump or a slide.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public class PlayerRunVerticalActionState : PlayerVerticalActionState
    {
        public PlayerRunVerticalActionState(PlayerController controller)
            : base(controller)
        {
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public override void PostInitialize()
        {
            controller.Animator.SetFloat(controller.AnimIdVerticalVelocity, 0);
            controller.Animator.SetBool(controller.AnimIdJump, false);
            controller.Animator.SetBool(controller.AnimIdSlide, false);
            // The shadow is put back to its default local position, since other vertical states
            // may have moved it.
            controller.ShadowTransform.localPosition = Assets.Scripts.Model.Common.Constants.ShadowPosition;
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public override void Update(float deltaTime)
        {
            // Horizontal swipes and taps fall through to the running case and stay unconsumed in
            // MotionType.
            switch (controller.MotionType)
            {
                case Assets.Scripts.Model.Common.UserMotionType.None:
                case Assets.Scripts.Model.Common.UserMotionType.SwipeLeft:
                case Assets.Scripts.Model.Common.UserMotionType.SwipeRight:
                case Assets.Scripts.Model.Common.UserMotionType.Tap:
                    var position = controller.RootTransform.position;
                    // Height is forced every frame, so a y offset left by an earlier state snaps
                    // back at once, while the model's local offset eases back at rate 5.
                    controller.RootTransform.position = new Vector3(position.x, Assets.Scripts.Model.Common.Constants.InitialPosition.y, position.z);
                    controller.ModelTransform.localPosition =
                        Vector3.Lerp(controller.ModelTransform.localPosition, Assets.Scripts.Model.Common.Constants.ModelPosition, 5f * deltaTime);

                    break;
                case Assets.Scripts.Model.Common.UserMotionType.SwipeUp:
                    // MotionType is cleared before switching, so the next state does not handle
                    // the same swipe again.
                    controller.MotionType = Assets.Scripts.Model.Common.UserMotionType.None;
                    controller.SetVerticalActionState(new JumpVerticalActionState(controller));
                    break;
                case Assets.Scripts.Model.Common.UserMotionType.SwipeDown:
                    controller.MotionType = Assets.Scripts.Model.Common.UserMotionType.None;
                    controller.SetVerticalActionState(new PlayerSlideActionState(controller));
                    break;
            }
        }
    }
}
