/*
 * Moves the player root in a straight line to the fall point at the level's base velocity,
 * clearing input motion and ignoring collisions. On arrival it hands the same point to
 * FallDownHorizontalState, which continues 100 units below it.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public class MoveToFallDownHorizontalState : PlayerHorizontalActionState
    {
        private readonly Vector3 fallPoint;
        private Vector3 direction;

        public MoveToFallDownHorizontalState(PlayerController controller, Vector3 fallPoint)
            : base(controller)
        {
            this.fallPoint = fallPoint;
        }

        public override void PostInitialize()
        {
            // The direction is computed once, from the root's position when the state starts.
            this.direction = (fallPoint - controller.RootTransform.position).normalized;
        }

        public override void Update(float deltaTime)
        {
            controller.MotionType = Common.UserMotionType.None;

            var magnitude = controller.Level.BaseVelocity * deltaTime;
            if (magnitude >= Vector3.Distance(controller.RootTransform.position, fallPoint))
            {
                controller.RootTransform.position = fallPoint;
                controller.SetHorizontalActionState(new FallDownHorizontalState(controller, fallPoint));
            }
            else
                controller.RootTransform.position += magnitude*direction;
        }

        public override void AbyssCollision(Vector3 position)
        {
        }

        public override void KnivesCollision()
        {
        }

        public override void FireCollision()
        {
        }

        public override void ObstacleCollision()
        {
        }
    }
}
