/*
 * Plays a fall-backwards death: the Fall Back animation starts, and each Update moves the model's
 * local position toward the death position at 2 units per second and lowers the root toward the
 * initial height at 10 units per second. Each movement snaps to its target when the step would
 * reach it. When both have arrived, the controller switches to GameOverHorizontalState. Collisions
 * are ignored and input motion is cleared every frame.
 */
using Assets.Scripts.Model.Common;
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public class BackwardDeathHorizontalState : PlayerHorizontalActionState
    {
        private Vector3 directionModel;
        private bool modelInPlace;
        private bool rootInPlace;

        private readonly bool isTutorial;

        public BackwardDeathHorizontalState(PlayerController controller)
            : base(controller)
        {
            // The tutorial flag is taken from the controller when the state is created and
            // reported through IsTutorial.
            this.isTutorial = controller.IsTutorial;
        }

        public override void PostInitialize()
        {
            // The direction is fixed once, from where the model stands when the state starts.
            this.directionModel = (Constants.ModelDeathPosition - controller.ModelTransform.localPosition).normalized;
            controller.Animator.SetBool("Fall Back", true);
        }

        public override void Update(float deltaTime)
        {
            controller.MotionType = UserMotionType.None;

            if (!modelInPlace)
            {
                // For example, at 0.02 seconds per frame the model moves 0.04 units and the root
                // 0.2 units.
                float magnitude = deltaTime*2f;
                if (magnitude >= Vector3.Distance(controller.ModelTransform.localPosition, Constants.ModelDeathPosition))
                {
                    controller.ModelTransform.localPosition = Constants.ModelDeathPosition;
                    modelInPlace = true;
                }
                else
                    controller.ModelTransform.localPosition += directionModel*magnitude;
            }

            if (!rootInPlace)
            {
                var magnitude = deltaTime*10f;
                var pos = controller.RootTransform.position;
                if (magnitude >= Mathf.Abs(pos.y - Constants.InitialPosition.y))
                {
                    controller.RootTransform.position = new Vector3(pos.x, Constants.InitialPosition.y, pos.z);
                    rootInPlace = true;
                }
                else
                    controller.RootTransform.position = new Vector3(pos.x, pos.y - magnitude, pos.z);
            }

            if (modelInPlace && rootInPlace)
                controller.SetHorizontalActionState(new GameOverHorizontalState(controller));
        }

        public override void ObstacleCollision()
        {
        }

        public override void FireCollision()
        {
        }

        public override void KnivesCollision()
        {
        }

        public override void AbyssCollision(Vector3 position)
        {
        }

        public override bool IsTutorial
        {
            get { return this.isTutorial; }
        }
    }
}
