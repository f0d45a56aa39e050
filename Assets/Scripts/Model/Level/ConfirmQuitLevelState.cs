/*
 * Pause-menu step that asks whether to quit the run. It freezes time and sound and swaps the pause
 * buttons for the confirm window. No or back returns to the pause; Yes saves the score, unpauses
 * and starts a new game.
 */
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class ConfirmQuitLevelState : InterfaceLevelState
	{
		/// <summary>
		/// State under the pause, handed back to PauseLevelState so that resuming still returns
		/// there.
		/// </summary>
		private readonly LevelState prevState;

        public ConfirmQuitLevelState(LevelController controller, LevelState prevState)
			: base(controller)
		{
			this.prevState = prevState;
		}

		public override void PostInitialize()
		{
			Time.timeScale = 0;
			MainModel.Instance.Sounds.SoundPaused = true;

			PauseMenuBinding binding = controller.PauseMenuBinding;
			binding.Panel.SetActive(true);
			binding.LabelCountdown.gameObject.SetActive(false);
			binding.ButtonResume.SetActive(false);
			binding.ButtonQuit.SetActive(false);

			GameMenuBinding gameMenu = controller.GameMenuBinding;
			gameMenu.ButtonPause.SetActive(false);

			binding.SpriteDarkCover.SetActive(true);
			binding.WindowQuitConfirm.SetActive(true);

			binding.ButtonQuitYes.SetActive(true);
			UIEventListener.Get(binding.ButtonQuitYes).onClick = OnQuitYesClick;

			binding.ButtonQuitNo.SetActive(true);
			UIEventListener.Get(binding.ButtonQuitNo).onClick = OnQuitNoClick;
		}

		public override void OnBackPressed()
		{
			if (!ignoreEvents)
				OnQuitNoClick(null);
		}

		/// <summary>
		/// Unhooks the button handlers that PostInitialize set.
		/// </summary>
		public override void Destroy()
		{
			UIEventListener.Get(controller.PauseMenuBinding.ButtonQuitYes).onClick = null;
			UIEventListener.Get(controller.PauseMenuBinding.ButtonQuitNo).onClick = null;
		}

		public override float TransformVelocity(float levelVelocity)
		{
			return levelVelocity;
		}

		private void OnQuitNoClick(GameObject go)
		{
			if (ignoreEvents)
				return;

			// Set before switching, so a second click or back press in this state does nothing.
			ignoreEvents = true;

			controller.SetState(new PauseLevelState(controller, prevState));
		}

		private void OnQuitYesClick(GameObject go)
		{
			if (ignoreEvents)
				return;

			// write score
			int totalScore = SerializationHelper.PlayerModel.UpdateScore(controller.Player.GetScoreCoeff(), controller.IsHardcore);
			SocialProcessor.ReportFacebookScore(totalScore);

			// disable pause
			Time.timeScale = 1;
			MainModel.Instance.Sounds.SoundPaused = false;

			// restart level
			ignoreEvents = true;
			// ignoreEvents was set just above, so clicks that arrive during the restart are
			// ignored; time and sound were unpaused first, because PostInitialize froze them.
			controller.StartNewGame(false);

			// show ad
			MainModel.Instance.AdSupport.ShowInterstitial(false);
		}
	}
}
