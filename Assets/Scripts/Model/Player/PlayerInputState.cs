/*
 * Base for per-finger input states. It holds the controller and ignores every event by default, so
 * subclasses override only what they handle and move on through controller.SetInputState.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public abstract class PlayerInputState
    {
        protected readonly PlayerController controller;

        protected PlayerInputState(PlayerController controller)
        {
            this.controller = controller;
        }

        public virtual void OnTouchDown(Vector3 pos, int finger)
        {
        }

        public virtual void OnTouchMove(Vector3 pos, int finger)
        {
        }

        public virtual void OnTouchUp(Vector3 pos, int finger)
        {
        }

        public virtual void OnTapConsumed(int finger)
        {
        }
    }
}
