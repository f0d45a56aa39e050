/*
 * Level state for the settings screen, which toggles sound, music and tutorials. PostInitialize
 * shows the settings panel, binds four buttons and sets their sprites from the saved player model;
 * Destroy clears those bindings. Each toggle flips the stored value, updates its sprite and saves
 * straight away. Back starts a new game once, guarded by ignoreEvents.
 */
using GameModel;
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class SettingsLevelState : InterfaceLevelState
	{
		public SettingsLevelState(LevelController controller)
			: base(controller)
		{
		}

		public override void PostInitialize()
		{
			MainMenuBinding binding = this.controller.MainMenuBinding;

			binding.Panel.SetActive(false);
			binding.ButtonPowers.SetActive(false);
			binding.PanelSettings.SetActive(true);

			UIEventListener.Get(binding.ButtonSounds).onClick = this.OnSoundsClicked;
			// Sounds and music use the same pair of on and off sprite names.
			binding.SpriteSounds.spriteName = SerializationHelper.PlayerModel.SoundOn ? binding.SpriteSoundOn : binding.SpriteSoundOff;
			UIEventListener.Get(binding.ButtonMusic).onClick = this.OnMusicClicked;
			binding.SpriteMusic.spriteName = SerializationHelper.PlayerModel.MusicOn ? binding.SpriteSoundOn : binding.SpriteSoundOff;
			UIEventListener.Get(binding.ButtonTutorial).onClick = this.OnTutorialClicked;
			// Check mark is shown while any Road tutorial is still incomplete.
			binding.SpriteCheckTutorial.SetActive(SerializationHelper.PlayerModel.HasIncompletedTutorials(PathType.Road));
			UIEventListener.Get(binding.ButtonSettingsBack).onClick = this.OnBackClicked;
		}

		public override void Destroy()
		{
			MainMenuBinding binding = this.controller.MainMenuBinding;

			UIEventListener.Get(binding.ButtonSounds).onClick = null;
			UIEventListener.Get(binding.ButtonMusic).onClick = null;
			UIEventListener.Get(binding.ButtonTutorial).onClick = null;
			UIEventListener.Get(binding.ButtonSettingsBack).onClick = null;
		}

		private void OnSoundsClicked(GameObject go)
		{
			MainMenuBinding binding = this.controller.MainMenuBinding;

			// The player model is written first, so the sprite and the save both see the new
			// value.
			SerializationHelper.PlayerModel.SoundOn = !SerializationHelper.PlayerModel.SoundOn;
			binding.SpriteSounds.spriteName = SerializationHelper.PlayerModel.SoundOn ? binding.SpriteSoundOn : binding.SpriteSoundOff;
			SerializationHelper.SaveGame();
		}

		private void OnMusicClicked(GameObject go)
		{
			MainMenuBinding binding = this.controller.MainMenuBinding;
			
			SerializationHelper.PlayerModel.MusicOn = !SerializationHelper.PlayerModel.MusicOn;
			binding.SpriteMusic.spriteName = SerializationHelper.PlayerModel.MusicOn ? binding.SpriteSoundOn : binding.SpriteSoundOff;
			SerializationHelper.SaveGame();
		}

		private void OnTutorialClicked(GameObject go)
		{
			// Works as one switch. While any Road tutorial is incomplete, every tutorial type is
			// marked complete and the check is hidden. Otherwise every type is reset to incomplete
			// and the check is shown again.
			if (SerializationHelper.PlayerModel.HasIncompletedTutorials(PathType.Road))
			{
				foreach (TutorialType tutorialType in TutorialTypeExt.All)
				{
					SerializationHelper.PlayerModel.CompletedTutorials[tutorialType] = true;
				}

				controller.MainMenuBinding.SpriteCheckTutorial.SetActive(false);
			}
			else
			{
				foreach (TutorialType tutorialType in TutorialTypeExt.All)
				{
					SerializationHelper.PlayerModel.CompletedTutorials[tutorialType] = false;
				}

				controller.MainMenuBinding.SpriteCheckTutorial.SetActive(true);
			}

			SerializationHelper.SaveGame();
		}

		private void OnBackClicked(GameObject go)
		{
			if (this.ignoreEvents)
			{
				return;
			}

			this.ignoreEvents = true;
			controller.StartNewGame(false);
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
