/*
 * Level state for the skill upgrade screen. PostInitialize shows the skills panel, refreshes the
 * rows, and binds the back button plus one plus button per skill row; Destroy clears them all. A
 * plus click buys one level if the player can pay and the skill is below level 5, then refreshes
 * the rows.
 */
using GameModel;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Player;
using UnityEngine;
using Assets.Scripts.Runtime;

namespace Assets.Scripts.Model.Level
{
	public class SkillsLevelState : InterfaceLevelState
	{
		public SkillsLevelState(LevelController controller)
			: base(controller)
		{
		}

		public override void PostInitialize()
		{
			MainMenuBinding binding = controller.MainMenuBinding;

			binding.Panel.SetActive(false);
			binding.PanelSkills.SetActive(true);

			// sets enabled status and power
			binding.UpdateSkillRows(controller.Player, true);

			binding.ButtonPowers.SetActive(false);

			UIEventListener.Get(binding.ButtonSkillsBack).onClick = OnBackClicked;

			foreach (var pair in binding.MapSkillRows)
			{
				// The skill is copied into a loop-local variable so each lambda keeps its own
				// skill type.
				SkillType skillType = pair.Key;
				UIEventListener.Get(pair.Value.ButtonPlus).onClick = _ => OnSkillClicked(skillType);
			}
		}

		private void OnSkillClicked(SkillType skillType)
		{
			if (ignoreEvents)
			{
				return;
			}

			SkillBinding skillBinding = controller.Player.MapSkills[skillType];

			PlayerModel playerModel = SerializationHelper.PlayerModel;
			int level = playerModel.GetSkill(skillType);

			// Cost depends on the current level. For example, level 2 with a cost of 300 and 500
			// currency ends at level 3 with 200 currency left. Level 5 is the cap.
			int cost = (int)skillBinding.GetCost(level);
			if (playerModel.CurrencyMain < cost || level >= 5)
			{
				// недоcтаточно средств
				return;
			}
			
			playerModel.Skills[skillType] = level + 1;
			playerModel.CurrencyMain -= cost;

			controller.MainMenuBinding.UpdateSkillRows(controller.Player, false);
		}

		public override void Destroy()
		{
			MainMenuBinding binding = controller.MainMenuBinding;
			
			UIEventListener.Get(binding.ButtonSkillsBack).onClick = null;

			foreach (var pair in binding.MapSkillRows)
			{
				UIEventListener.Get(pair.Value.ButtonPlus).onClick = null;
			}
		}

		private void OnBackClicked(GameObject go)
		{
			if (ignoreEvents)
			{
				return;
			}
			
			ignoreEvents = true;
			controller.StartNewGame(false);
		}

		public override void OnBackPressed()
		{
			if (!ignoreEvents)
			{
				OnBackClicked(null);
			}
		}
	}
}
