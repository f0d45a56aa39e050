/*
 * Pause screen: sets Time.timeScale to 0, pauses sound, shows the resume and quit buttons and
 * hides the countdown, the quit confirmation and the in-game pause and tutorial controls. On entry
 * it folds the current score into the player model and saves. It keeps the interrupted state and
 * passes it to ResumeLevelState or ConfirmQuitLevelState, so either one can return to it. Back
 * press behaves like the quit button, and ignoreEvents lets only the first choice take effect.
 */
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class PauseLevelState : InterfaceLevelState
	{
		private readonly LevelState prevState;

		public PauseLevelState(LevelController controller, LevelState prevState)
			: base(controller)
		{
			this.prevState = prevState;
		}

		public override void PostInitialize()
		{
			Time.timeScale = 0;
			MainModel.Instance.Sounds.SoundPaused = true;
			PauseMenuBinding m = controller.PauseMenuBinding;
			m.Panel.SetActive(true);
			m.LabelCountdown.gameObject.SetActive(false);
			m.ButtonResume.SetActive(true);
			UIEventListener.Get(m.ButtonResume).onClick = OnResumeClick;
			m.ButtonQuit.SetActive(true);
			UIEventListener.Get(m.ButtonQuit).onClick = OnQuitClick;
			m.SpriteDarkCover.SetActive(false);
			m.WindowQuitConfirm.SetActive(false);
			m.ButtonQuitYes.SetActive(false);
			m.ButtonQuitNo.SetActive(false);
			controller.GameMenuBinding.ButtonPause.SetActive(false);
			controller.GameMenuBinding.PanelTutorial.SetActive(false);
			// The score update uses the player's score coefficient and the hardcore flag, so the
			// save that follows includes this run's result.
			SerializationHelper.PlayerModel.UpdateScore(controller.Player.GetScoreCoeff(), controller.IsHardcore);
			SerializationHelper.SaveGame();
		}

		public override float TransformVelocity(float levelVelocity)
		{
			return levelVelocity;
		}

		public override void Destroy()
		{
			UIEventListener.Get(controller.PauseMenuBinding.ButtonResume).onClick = null;
			UIEventListener.Get(controller.PauseMenuBinding.ButtonQuit).onClick = null;
		}

		public override void OnBackPressed()
		{
			if (!ignoreEvents)
			{
				OnQuitClick(null);
			}
		}

		private void OnResumeClick(GameObject go)
		{
			if (ignoreEvents) return;
			ignoreEvents = true;
			controller.SetState(new ResumeLevelState(controller, prevState));
		}

		private void OnQuitClick(GameObject go)
		{
			if (ignoreEvents) return;
			ignoreEvents = true;
			controller.SetState(new ConfirmQuitLevelState(controller, prevState));
		}
	}
}
