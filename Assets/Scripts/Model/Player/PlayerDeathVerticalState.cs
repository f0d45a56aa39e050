/*
 * Vertical state used after death. Each frame it lowers the runner's root toward y = 0 at 2 units
 * per second, leaving x and z unchanged.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    public class PlayerDeathVerticalState : PlayerVerticalActionState
    {
        public PlayerDeathVerticalState(PlayerController controller)
            : base(controller)
        {
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public override void Update(float deltaTime)
        {
            var position = controller.RootTransform.position;
            // MoveTowards never overshoots, so the root stays at 0 once it gets there; from y = 1
            // this takes half a second.
            controller.RootTransform.position = Vector3.MoveTowards(position, new Vector3(position.x, 0f, position.z), 2f * deltaTime);
        }
    }
}
