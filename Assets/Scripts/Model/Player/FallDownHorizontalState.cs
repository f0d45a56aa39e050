/*
 * Moves the player root in a straight line toward a point 100 units below the given fall point, at
 * the level's base velocity. Input motion is cleared each frame and collisions are ignored. On
 * arrival it switches to GameOverHorizontalState.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public class FallDownHorizontalState : PlayerHorizontalActionState
    {
        private readonly Vector3 fallPoint;
        private Vector3 direction;

        public FallDownHorizontalState(PlayerController controller, Vector3 fallPoint)
            : base(controller)
        {
            this.fallPoint = new Vector3(fallPoint.x, fallPoint.y - 100, fallPoint.z);
        }

        public override void PostInitialize()
        {
            direction = (fallPoint - controller.RootTransform.position).normalized;
        }

        public override void Update(float deltaTime)
        {
            controller.MotionType = Common.UserMotionType.None;

            float magnitude = deltaTime*controller.Level.BaseVelocity;
            // Snaps to the target when this frame's step would reach or pass it, so the root never
            // overshoots.
            if (magnitude >= Vector3.Distance(controller.RootTransform.position, fallPoint))
            {
                controller.RootTransform.position = fallPoint;
                controller.SetHorizontalActionState(new GameOverHorizontalState(controller));
            }
            else
                controller.RootTransform.position += magnitude*direction;
        }

        public override void AbyssCollision(Vector3 position)
        {
        }

        public override void FireCollision()
        {
        }

        public override void KnivesCollision()
        {
        }

        public override void ObstacleCollision()
        {
        }
    }
}
