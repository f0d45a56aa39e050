/*
 * Per-finger input state entered right after a short tap. A second touch-down before the window
 * ends, while the game is not paused, runs the controller's double-tap action. Either way the
 * finger then moves on to a new touch-tracking state, flagged when a double tap occurred.
 */
using Assets.Scripts.Model.Common;
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public class IdleAfterTapInputState : PlayerInputState
    {
        private readonly float time;

        public IdleAfterTapInputState(PlayerController controller)
            : base(controller)
        {
            // The deadline uses real time, so Time.timeScale does not affect it. For example, a
            // tap released at 10.0 s with a 0.3 s window gives a deadline of 10.3 s.
            time = Time.realtimeSinceStartup + Constants.DoubleTapTime;
        }

        public override void OnTouchDown(Vector3 pos, int finger)
        {
            // A touch that lands at or before the deadline counts as a double tap. With timeScale
            // at 0 it is treated as a plain touch.
            var afterDoubleTap = time >= Time.realtimeSinceStartup && Time.timeScale > 0;
            if (afterDoubleTap)
            {
                controller.OnDoubleTap();
            }

            controller.SetInputState(new TouchPlayerInputState(controller, pos, finger, afterDoubleTap), finger);
        }

        /// <summary>
        /// A consumed tap drops the pending double-tap window by going back to plain idle.
        /// </summary>
        public override void OnTapConsumed(int finger)
        {
            controller.SetInputState(new IdlePlayerInputState(controller), finger);
        }
    }
}
