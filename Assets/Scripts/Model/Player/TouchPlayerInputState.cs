/*
 * Tracks one finger from touch-down and turns its movement into a swipe or a tap. While the finger
 * moves, a shift of more than 60 pixels along the dominant axis sets MotionType at once and
 * returns the finger to idle. On release a lower 25-pixel threshold applies, and a short, nearly
 * still touch leads into the state that waits for a double tap. The constructor records the start
 * point, finger and time and passes the touch to the controller.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public class TouchPlayerInputState : PlayerInputState
    {
        private readonly Vector3 touchPos;
        private readonly int finger;
        private readonly float time;
        private readonly bool afterDoubleTap;

        public TouchPlayerInputState(PlayerController controller, Vector3 touchPos, int finger, bool afterDoubleTap)
            : base(controller)
        {
            this.touchPos = touchPos;
            this.finger = finger;
            this.afterDoubleTap = afterDoubleTap;
            // Real time, so the touch duration is measured even while the game is paused.
            time = Time.realtimeSinceStartup;

            controller.MotionPosition = touchPos;
            controller.MotionFinger = finger;
            controller.SecondaryMotionType = Assets.Scripts.Model.Common.UserMotionType.Tap;
        }

        public override void OnTouchMove(Vector3 pos, int finger)
        {
            // Events for other fingers are ignored.
            if (this.finger != finger)
            {
                return;
            }

            // Only one of each opposite pair is positive, so the maxima below give the distance
            // along each axis.
            var up = pos.y - touchPos.y;
            var down = touchPos.y - pos.y;
            var right = pos.x - touchPos.x;
            var left = touchPos.x - pos.x;

            var vertical = Mathf.Max(up, down);
            var horizontal = Mathf.Max(left, right);

            // Ties go to vertical. A move of (40, 70), for example, gives vertical 70 > 60 and
            // SwipeUp.
            if (vertical >= horizontal && vertical > 60f)
            {
                controller.MotionType = up > 0 ? Assets.Scripts.Model.Common.UserMotionType.SwipeUp : Assets.Scripts.Model.Common.UserMotionType.SwipeDown;
            }
            else if (horizontal >= vertical && horizontal > 60f)
            {
                controller.MotionType = right > 0 ? Assets.Scripts.Model.Common.UserMotionType.SwipeRight : Assets.Scripts.Model.Common.UserMotionType.SwipeLeft;
            }
            else
            {
                // Below the threshold the state is kept, so later moves are still measured from
                // the original touch point.
                return;
            }

            controller.MotionPosition = pos;
            controller.MotionFinger = finger;
            // Going idle after a swipe makes this finger's release do nothing, so it cannot also
            // produce a tap.
            controller.SetInputState(new IdlePlayerInputState(controller), finger);
        }

        public override void OnTouchUp(Vector3 pos, int finger)
        {
            if (this.finger != finger)
            {
                return;
            }

            var up = pos.y - touchPos.y;
            var down = touchPos.y - pos.y;
            var right = pos.x - touchPos.x;
            var left = touchPos.x - pos.x;

            var vertical = Mathf.Max(up, down);
            var horizontal = Mathf.Max(left, right);

            // On release, vertical needs to be strictly larger, so ties above 25 go horizontal,
            // unlike in OnTouchMove.
            if (vertical > horizontal && vertical > 25f)
            {
                controller.MotionType = up > 0 ? Assets.Scripts.Model.Common.UserMotionType.SwipeUp : Assets.Scripts.Model.Common.UserMotionType.SwipeDown;
            }
            else if (horizontal > 25f)
            {
                controller.MotionType = right > 0 ? Assets.Scripts.Model.Common.UserMotionType.SwipeRight : Assets.Scripts.Model.Common.UserMotionType.SwipeLeft;
            }

            // Position and finger are published even when no swipe was found.
            controller.MotionPosition = pos;
            controller.MotionFinger = finger;

            var touchDuration = Time.realtimeSinceStartup - time;
            // A tap needs under 0.5 s and at most 30 pixels on each axis, and never counts right
            // after a double tap, so a third tap opens no new window. A 0.2 s touch moved 28
            // pixels sideways sets a swipe and still counts as a tap.
            var isTap = touchDuration < 0.5f && !afterDoubleTap && vertical <= 30f && horizontal <= 30f;
            controller.SetInputState(isTap ? (PlayerInputState)new IdleAfterTapInputState(controller) : new IdlePlayerInputState(controller), finger);
        }
    }
}
