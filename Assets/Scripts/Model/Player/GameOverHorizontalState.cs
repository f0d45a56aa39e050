/*
 * A terminal horizontal player state that reports the run as over and answers IsTutorial with the
 * controller's tutorial flag as it stood when this state was built.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
    /// <summary>
    /// Final horizontal state. Entering it clears immunity, magnet and tutorial UI, and every
    /// collision is ignored.
    /// </summary>
    public class GameOverHorizontalState : PlayerHorizontalActionState
    {
        /// <summary>
        /// Read once in the constructor and never reassigned, so later changes to
        /// controller.IsTutorial do not change what this state reports.
        /// </summary>
        private readonly bool isTutorial;

        public GameOverHorizontalState(PlayerController controller)
            : base(controller)
        {
            this.isTutorial = controller.IsTutorial;
        }

        public override void AbyssCollision(Vector3 position)
        {
        }

        public override void ObstacleCollision()
        {
        }

        public override void KnivesCollision()
        {
        }

        public override void FireCollision()
        {
        }

        public override void PostInitialize()
        {
            controller.ImmuneTime = 0;
            foreach(var immunityEffect in controller.ImmunityEffect)
            {
                immunityEffect.SetActive(false);
            }
            controller.MagnetTime = 0;
            controller.MagnetRoot.SetActive(false);
            controller.TutorialMenuBinding.Deactivate();
        }

        /// <summary>
        /// Unlike the other members, this answer does not depend on the controller; it is true for
        /// the whole life of the state.
        /// </summary>
        public override bool IsGameOver
        {
            get { return true; }
        }

        public override bool IsTutorial
        {
            get { return isTutorial; }
        }
    }
}
