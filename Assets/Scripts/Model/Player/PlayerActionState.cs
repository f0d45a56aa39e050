/*
 * Base for the player's action states; it holds the controller they read and drive, set when the
 * state is constructed.
 */
using Assets.Scripts.Model.Common;

namespace Assets.Scripts.Model.Player
{
    public abstract class PlayerActionState : GenericState
    {
        protected readonly PlayerController controller;

        protected PlayerActionState(PlayerController controller)
        {
            this.controller = controller;
        }
    }
}
