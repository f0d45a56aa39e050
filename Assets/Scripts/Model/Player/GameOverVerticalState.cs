/*
 * A game-over vertical state that adds no behavior to PlayerVerticalActionState.
 */
namespace Assets.Scripts.Model.Player
{
    public class GameOverVerticalState : PlayerVerticalActionState
    {
        public GameOverVerticalState(PlayerController controller) : base(controller)
        {
        }
    }
}
