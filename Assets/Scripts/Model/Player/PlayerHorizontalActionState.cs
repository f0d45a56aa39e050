/*
 * Base for horizontal action states, with default reactions to the four trap collisions the
 * controller reports and default status flags. Each collision plays a death sound, sets game-over
 * vertical and horizontal states, and moves the level to its game-over state. Knife and fire
 * deaths also hide the model and shadow and play a body particle effect instead. Subclasses
 * override these virtual members to react differently.
 */
namespace Assets.Scripts.Model.Player
{
    public abstract class PlayerHorizontalActionState : PlayerActionState
    {
        protected PlayerHorizontalActionState(PlayerController controller)
            : base(controller)
        {
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public virtual void AbyssCollision(UnityEngine.Vector3 position)
        {
            Assets.Scripts.Runtime.Sounds.PlaySound("Death Abyss");

            // The game-over state is made while the runner still tells whether this is the
            // tutorial; the falling states don't keep that.
            var gameOverState = controller.Level.CreateGameOverState();

            controller.SetVerticalActionState(new GameOverVerticalState(controller));
            controller.SetHorizontalActionState(new MoveToFallDownHorizontalState(controller, position));

            controller.Level.SetState(gameOverState);
        }

        public virtual void ObstacleCollision()
        {
            Assets.Scripts.Runtime.Sounds.PlaySound("Death Obstacle");

            // Obstacle deaths use a backward-death horizontal state, while knives and fire use the
            // plain game-over one.
            controller.SetVerticalActionState(new GameOverVerticalState(controller));
            controller.SetHorizontalActionState(new BackwardDeathHorizontalState(controller));

            controller.Level.SetState(controller.Level.CreateGameOverState());
        }

        public virtual void KnivesCollision()
        {
            Assets.Scripts.Runtime.Sounds.PlaySound("Death Knives");

            controller.BodyExplosion.Clear(true);
            controller.BodyExplosion.Play(true);
            // The model and shadow are hidden so that only the particle effect remains visible.
            controller.ModelRoot.SetActive(false);
            controller.ShadowRoot.SetActive(false);
            controller.SetHorizontalActionState(new GameOverHorizontalState(controller));
            controller.SetVerticalActionState(new GameOverVerticalState(controller));

            controller.Level.SetState(controller.Level.CreateGameOverState());
        }

        public virtual void FireCollision()
        {
            Assets.Scripts.Runtime.Sounds.PlaySound("Death Fire");

            controller.BodyBurned.Clear(true);
            controller.BodyBurned.Play(true);
            controller.ModelRoot.SetActive(false);
            controller.ShadowRoot.SetActive(false);
            controller.SetHorizontalActionState(new GameOverHorizontalState(controller));
            controller.SetVerticalActionState(new GameOverVerticalState(controller));

            controller.Level.SetState(controller.Level.CreateGameOverState());
        }

        //--------------------//--------------------//--------------------//--------------------//--------------------//

        public virtual bool IsReady
        {
            // By default the runner is ready, alive and not in the tutorial. The controller's
            // IsReady, IsGameOver and IsTutorial read these values.
            get { return true; }
        }

        public virtual bool IsGameOver
        {
            get { return false; }
        }

        public virtual bool IsTutorial
        {
            get { return false; }
        }
    }
}
