/*
 * Abstract base for action states that handle the runner's vertical movement; it adds nothing to
 * PlayerActionState.
 */
namespace Assets.Scripts.Model.Player
{
    public abstract class PlayerVerticalActionState : PlayerActionState
    {
        protected PlayerVerticalActionState(PlayerController controller)
            : base(controller)
        {
        }
    }
}
