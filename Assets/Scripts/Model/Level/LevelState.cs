/*
 * Base for the level controller's states: holds the controller and its model, reports running,
 * leaves velocity unchanged and switches to the pause state on back press or application pause.
 */
using Assets.Scripts.Model.Common;

namespace Assets.Scripts.Model.Level
{
	public abstract class LevelState : GenericState
	{
		protected readonly LevelController controller;
		protected readonly LevelModel model;

		protected LevelState(LevelController controller)
		{
			this.controller = controller;
			model = controller.Model;
		}

		public virtual bool IsRunning
		{
			get { return true; }
		}

		public virtual float TransformVelocity(float levelVelocity)
		{
			return levelVelocity;
		}

		public virtual void OnBackPressed()
		{
			controller.SetState(controller.CreatePauseState());
		}

		public virtual void OnApplicationPaused()
		{
			controller.SetState(controller.CreatePauseState());
		}
	}
}
