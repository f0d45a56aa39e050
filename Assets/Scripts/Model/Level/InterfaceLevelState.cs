/*
 * Base for menu-like level states. They report not running and turn any level velocity into 0, so
 * the level stands still. ignoreEvents lets subclasses drop input after one action.
 */
namespace Assets.Scripts.Model.Level
{
    public abstract class InterfaceLevelState : LevelState
    {
        protected bool ignoreEvents;

        protected InterfaceLevelState(LevelController controller)
            : base(controller)
        {
        }

        public override void OnBackPressed()
        {
        }

        public override void OnApplicationPaused()
        {
        }

        public override bool IsRunning
        {
            get
            {
                return false;
            }
        }

        public override float TransformVelocity(float levelVelocity)
        {
            return 0f;
        }
    }
}
