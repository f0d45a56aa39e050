/*
 * Does nothing until the level is running. Then it clears the motion type and switches the
 * controller to the running vertical state.
 */
using Assets.Scripts.Model.Common;

namespace Assets.Scripts.Model.Player
{
    public class IdleVerticalState : PlayerVerticalActionState
    {
        public IdleVerticalState(PlayerController controller)
            : base(controller)
        {
        }

        public override void Update(float deltaTime)
        {
            if (!controller.Level.IsRunning)
                return;

            controller.MotionType = UserMotionType.None;
            controller.SetVerticalActionState(new PlayerRunVerticalActionState(controller));
        }
    }
}
