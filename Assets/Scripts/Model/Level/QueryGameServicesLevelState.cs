/*
 * Handles the sign-in prompt panel: yes or no stores the player's auto-login choice, initializes
 * game services with it and moves to the main menu. The device back button counts as no.
 */
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	/// <summary>
	/// The dialog, which asks the player if sign in to G+ is needed
	/// </summary>
	public class QueryGameServicesLevelState : InterfaceLevelState
	{
		public QueryGameServicesLevelState(LevelController controller)
			: base(controller)
		{
		}

		public override void PostInitialize()
		{
			var panel = controller.GameServicesBinding;
			panel.Panel.SetActive(true);
			UIEventListener.Get(panel.ButtonYes).onClick = OnLoginClick;
			UIEventListener.Get(panel.ButtonNo).onClick = OnCancelClick;
		}

		/// <summary>
		/// Clears both handlers so the buttons stop calling into this state once it is replaced.
		/// </summary>
		public override void Destroy()
		{
			var panel = controller.GameServicesBinding;
			UIEventListener.Get(panel.ButtonYes).onClick = null;
			UIEventListener.Get(panel.ButtonNo).onClick = null;
		}

		private void OnLoginClick(GameObject go)
		{
			if (ignoreEvents)
			{
				return;
			}
			SerializationHelper.PlayerModel.Social.GooglePlusAutoLogin = true;
			MainModel.Instance.GameServices.Initialize(true);
			controller.SetState(new MainMenuLevelState(controller, false));
		}

		private void OnCancelClick(GameObject go)
		{
			if (ignoreEvents)
			{
				return;
			}
			SerializationHelper.PlayerModel.Social.GooglePlusAutoLogin = false;
			MainModel.Instance.GameServices.Initialize(false);
			controller.SetState(new MainMenuLevelState(controller, false));
		}

		public override void OnBackPressed()
		{
			if (!ignoreEvents)
			{
				OnCancelClick(null);
			}
		}
	}
}
