/*
 * Level state between the menu and the run. PostInitialize passes the player's skills to coin
 * generation, puts the player in its start movement state, picks hardcore or normal speed limits
 * and switches the UI from menu panels to game panels. Update waits until the player reports ready
 * and then hands over to RoadLevelState.
 */
namespace Assets.Scripts.Model.Level
{
	using Assets.Scripts.Model.Player;

	using UnityEngine;

	public class StartGameLevelState : LevelState
	{
		private readonly bool isHardcore;

		public StartGameLevelState(LevelController controller, bool isHardcore)
			: base(controller)
		{
			this.isHardcore = isHardcore;
		}

		public override void PostInitialize()
		{
			this.controller.CoinGenerator.UpdateSkills(this.controller.Player.MapSkills);
			this.controller.Player.SetHorizontalActionState(new StartHorizontalState(this.controller.Player, true, false));

			this.controller.VelocityBoostTime = 0;

			this.controller.IsHardcore = this.isHardcore;
			this.controller.MaxVelocity = this.isHardcore ? this.controller.MaxVelocityHardcore : this.controller.MaxVelocityNormal;
			this.controller.Acceleration = this.isHardcore ? this.controller.AccelerationHardcore : this.controller.AccelerationNormal;

			this.controller.GameMenuBinding.Panel.SetActive(true);
			this.controller.GameMenuBinding.ButtonPause.SetActive(true);

			this.controller.GameMenuBinding.PanelTutorial.SetActive(true);

			this.controller.MainMenuBinding.Panel.SetActive(false);
			this.controller.MainMenuBinding.ButtonPowers.collider.enabled = false;
		}

		public override void Update(float deltaTime)
		{
			if (this.controller.Player.IsReady)
			{
				this.controller.SetState(new RoadLevelState(this.controller));
			}
		}

		/// <summary>
		/// While starting, the level reports that it is not running, and TransformVelocity returns
		/// 0, so the level does not move.
		/// </summary>
		public override bool IsRunning
		{
			get { return false; }
		}

		public override float TransformVelocity(float levelVelocity)
		{
			return 0;
		}
	}
}
