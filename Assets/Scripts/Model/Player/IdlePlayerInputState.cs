/*
 * Default per-finger input state. It reacts only to touch-down, replacing itself with a
 * touch-tracking state that is not marked as following a double tap.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public class IdlePlayerInputState : PlayerInputState
    {
        public IdlePlayerInputState(PlayerController controller)
            : base(controller)
        {
        }

        public override void OnTouchDown(Vector3 pos, int finger)
        {
            controller.SetInputState(new TouchPlayerInputState(controller, pos, finger, false), finger);
        }
    }
}
