/*
 * Counts down three seconds of real time over the pause menu before going back to the saved
 * gameplay state. Back or an application pause returns to the pause state instead.
 */
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class ResumeLevelState : InterfaceLevelState
	{
		private readonly LevelState prevState;
		private readonly float resumeTime;
		private int displayedTime;

		public ResumeLevelState(LevelController controller, LevelState prevState)
			: base(controller)
		{
			this.prevState = prevState;
			// realtimeSinceStartup keeps running whatever Time.timeScale is, and timeScale is set
			// back to 1 only when the countdown ends.
			resumeTime = Time.realtimeSinceStartup + 3;
		}

		public override void PostInitialize()
		{
			PauseMenuBinding menu = controller.PauseMenuBinding;
			menu.LabelCountdown.gameObject.SetActive(true);
			menu.LabelCountdown.text = StringPool.GetSimpleNumber(displayedTime = 3);
			menu.ButtonResume.SetActive(false);
			menu.ButtonQuit.SetActive(false);
		}

		public override void OnBackPressed()
		{
			controller.SetState(new PauseLevelState(controller, prevState));
		}

		public override void OnApplicationPaused()
		{
			controller.SetState(new PauseLevelState(controller, prevState));
		}

		public override void Update(float deltaTime)
		{
			float realTime = Time.realtimeSinceStartup;
			if (resumeTime > realTime)
			{
				// Rounding up shows whole seconds left: 2.3 remaining shows 3 and 0.4 shows 1. The
				// label is rewritten only when that number changes.
				int i = Mathf.CeilToInt(resumeTime - realTime);
				if (displayedTime != i)
				{
					controller.PauseMenuBinding.LabelCountdown.text = StringPool.GetSimpleNumber(displayedTime = i);
				}
				return;
			}
			controller.PauseMenuBinding.Panel.SetActive(false);
			controller.GameMenuBinding.ButtonPause.SetActive(true);
			controller.GameMenuBinding.PanelTutorial.SetActive(true);
			Time.timeScale = 1.0f;
			MainModel.Instance.Sounds.SoundPaused = false;
			// The state object saved at construction is handed back, not a new one.
			controller.ReturnToState(prevState);
		}

		public override float TransformVelocity(float levelVelocity)
		{
			return levelVelocity;
		}
	}
}
