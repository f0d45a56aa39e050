/*
 * Level state for the scores screen. PostInitialize hides the main panel and powers button, shows
 * the scores panel, fills its labels from the saved player model and binds the back button, which
 * Destroy unbinds. Back, from the button or the device, moves to the main menu state once;
 * ignoreEvents blocks a second transition.
 */
using GameModel;
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class ScoresLevelState : InterfaceLevelState
	{
		public ScoresLevelState(LevelController controller)
			: base(controller)
		{
		}

		public override void PostInitialize()
		{
			MainMenuBinding binding = this.controller.MainMenuBinding;

			binding.Panel.SetActive(false);
			binding.ButtonPowers.SetActive(false);
			binding.PanelScores.SetActive(true);

			PlayerModel playerModel = SerializationHelper.PlayerModel;
			binding.LabelScoreTotal.text = playerModel.PointsScore.Get().GetScoreNumber() + " @";
			binding.LabelScoreDistance.text = playerModel.DistanceScore.Get().GetScoreNumber();
			binding.LabelScorePureDistance.text = playerModel.PureScore.Get().GetScoreNumber();
			// Lifetime distance is truncated to int before it is formatted.
			binding.LabelScoreLifetime.text = ((int)playerModel.LifetimeDistance).GetScoreNumber();
			binding.LabelScoreHardcore.text = playerModel.HardcoreScore.Get().GetScoreNumber();

			UIEventListener.Get(binding.ButtonScoresBack).onClick = this.OnBackClicked;
		}

		public override void Destroy()
		{
			MainMenuBinding binding = this.controller.MainMenuBinding;
			UIEventListener.Get(binding.ButtonScoresBack).onClick = null;
		}

		private void OnBackClicked(GameObject go)
		{
			if (this.ignoreEvents)
			{
				return;
			}

			this.ignoreEvents = true;
			controller.SetState(new MainMenuLevelState(this.controller, false));
		}

		public override void OnBackPressed()
		{
			if (!this.ignoreEvents)
			{
				OnBackClicked(null);
			}
		}
	}
}
