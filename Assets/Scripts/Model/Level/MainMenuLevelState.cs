/*
 * Runs the main menu. On entry it resets the camera to the menu pose, hides the game and pause
 * panels, wires the menu and game-services buttons and registers itself as the game-services
 * callback; Destroy unbinds all of these. A tap on the player model, the hardcore button or
 * autoRestart starts a game by switching to StartGameLevelState and easing the camera into the
 * game pose with a coroutine. The first accepted action sets ignoreEvents, which turns every later
 * click into a no-op so only one transition happens.
 */
using System;
using System.Collections;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class MainMenuLevelState : InterfaceLevelState, IGameServicesCallback
	{
		private int gameId;
		/// <summary>
		/// Being static, this shows the speech bubble only on the first menu entry while the app is
		/// running.
		/// </summary>
		private static bool speechHintOnce;
		private readonly bool autoRestart;

		public MainMenuLevelState(LevelController controller, bool autoRestart)
			: base(controller)
		{
			this.autoRestart = autoRestart;
		}

		public override void PostInitialize()
		{
			controller.CameraRepeater.transform.rotation = Quaternion.identity;
			Camera mainCamera = controller.CameraRepeater.Camera;
			mainCamera.transform.position = controller.CameraMenuPosition;
			mainCamera.rect = new Rect(0, 0, 1, 1);
			mainCamera.transform.eulerAngles = controller.CameraMenuRotation;

			// The game id captured here lets SwitchCamera stop if a newer game begins while it is
			// still easing.
			gameId = controller.GameId;
			controller.EnvironmentLight.color = Color.white;

			MainMenuBinding mainMenu = controller.MainMenuBinding;
			controller.GameMenuBinding.Panel.SetActive(false);
			controller.GameMenuBinding.PanelGameOver.SetActive(false);
			controller.PauseMenuBinding.Panel.SetActive(false);
			controller.GameMenuBinding.ShowBestScore(false);

			mainMenu.PanelSettings.SetActive(false);
			mainMenu.PanelSkills.SetActive(false);
			mainMenu.PanelScores.SetActive(false);
			mainMenu.PanelPowers.SetActive(false);

			mainMenu.Panel.SetActive(true);
			mainMenu.ButtonPowers.SetActive(true);
			mainMenu.ButtonPowers.collider.enabled = true;
			UIEventListener.Get(mainMenu.ButtonSettings).onClick = OnSettingsClicked;
			UIEventListener.Get(mainMenu.ButtonSkills).onClick = OnSkillsClicked;
			UIEventListener.Get(mainMenu.ButtonScores).onClick = OnScoresClicked;
			UIEventListener.Get(mainMenu.ButtonPowers).onClick = OnPowersClicked;
			UIEventListener.Get(mainMenu.ButtonRate).onClick = OnRateClicked;
			UIEventListener.Get(mainMenu.ButtonHardcore).onClick = OnHardcoreClicked;

			GameServicesMenuBinding gameServicesMenu = controller.GameServicesBinding;
			gameServicesMenu.Panel.SetActive(false);
			UIEventListener.Get(gameServicesMenu.ButtonGooglePlus).onClick = OnGameServicesClicked;
			UIEventListener.Get(gameServicesMenu.ButtonAchievements).onClick = OnAchievementsClicked;
			UIEventListener.Get(gameServicesMenu.ButtonLeaderboards).onClick = OnLeaderboardsClicked;
			MainModel.Instance.GameServices.SetCallback(this);
			// Asks the grid to lay out its children again, because button visibility may have
			// changed.
			controller.GameServicesBinding.Grid.repositionNow = true;
			gameServicesMenu.ButtonFacebook.SetActive(MainModel.Instance.FacebookInitialized);

			mainMenu.SpeechBubble.SetActive(!speechHintOnce);
			if (!speechHintOnce)
			{
				speechHintOnce = true;
				UpdateSpeechBubble();
				// After a full collection, logs the managed heap size in kilobytes.
				GC.Collect();
				Debug.Log("Memory: " + GC.GetTotalMemory(true) / 1024f);
			}
		}

		private void OnHardcoreClicked(GameObject go)
		{
			if (ignoreEvents) return;
			ignoreEvents = true;
			StartNewGame(true);
		}

		private void OnRateClicked(GameObject go)
		{
			if (ignoreEvents)
			{
				return;
			}
			RateHelper.Rate(SerializationHelper.PlayerModel);
		}

		private void OnLeaderboardsClicked(GameObject go)
		{
			if (ignoreEvents) return;
			if (!MainModel.Instance.GameServices.IsSignedIn)
			{
				MainModel.Instance.GameServices.ToggleLoginState();
			}
			else
			{
				MainModel.Instance.GameServices.ShowLeaderboards();
			}
		}

		private void OnAchievementsClicked(GameObject go)
		{
			if (ignoreEvents) return;
			if (!MainModel.Instance.GameServices.IsSignedIn)
			{
				MainModel.Instance.GameServices.ToggleLoginState();
			}
			else
			{
				MainModel.Instance.GameServices.ShowAchievements();
			}
		}

		private void OnGameServicesClicked(GameObject go)
		{
			if (ignoreEvents) return;
			MainModel.Instance.GameServices.ToggleLoginState();
		}

		public override void Destroy()
		{
			MainMenuBinding mainMenu = controller.MainMenuBinding;
			UIEventListener.Get(mainMenu.ButtonSettings).onClick = null;
			UIEventListener.Get(mainMenu.ButtonSkills).onClick = null;
			UIEventListener.Get(mainMenu.ButtonScores).onClick = null;
			UIEventListener.Get(mainMenu.ButtonPowers).onClick = null;
			UIEventListener.Get(mainMenu.ButtonRate).onClick = null;
			UIEventListener.Get(mainMenu.ButtonHardcore).onClick = null;

			GameServicesMenuBinding gameServicesMenu = controller.GameServicesBinding;
			UIEventListener.Get(gameServicesMenu.ButtonGooglePlus).onClick = null;
			UIEventListener.Get(gameServicesMenu.ButtonAchievements).onClick = null;
			UIEventListener.Get(gameServicesMenu.ButtonLeaderboards).onClick = null;

			MainModel.Instance.GameServices.SetCallback(null);
		}

		private IEnumerator SwitchCamera()
		{
			Camera mainCamera = controller.CameraRepeater.Camera;
			Quaternion targetRotation = Quaternion.Euler(controller.CameraGameRotation);
			// Waits one frame before easing begins.
			yield return null;
			while (gameId == controller.GameId)
			{
				float dt = Time.deltaTime;
				float positionDistance = Vector3.Distance(mainCamera.transform.position, controller.CameraGamePosition);
				if (positionDistance > 0.0001f)
				{
					// The camera moves 5 units per second, turns 15 degrees per second, and each
					// viewport rect component changes by 1 per second.
					mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, controller.CameraGamePosition, 5 * dt);
				}
				float rotationDistance = Vector3.Distance(mainCamera.transform.eulerAngles, controller.CameraGameRotation);
				if (rotationDistance > 0.0001f)
				{
					mainCamera.transform.rotation = Quaternion.RotateTowards(mainCamera.transform.rotation, targetRotation, 15 * dt);
				}
				Rect rect = mainCamera.rect;
				float rectDistance = Vector4.Distance(new Vector4(rect.x, rect.y, rect.width, rect.height), new Vector4(0, 0, 1, 1));
				if (rectDistance > 0.0001f)
				{
					mainCamera.rect = new Rect(Mathf.MoveTowards(rect.x, 0, dt), Mathf.MoveTowards(rect.y, 0, dt), Mathf.MoveTowards(rect.width, 1, dt), Mathf.MoveTowards(rect.height, 1, dt));
				}
				// The loop ends once position, rotation and rect are all within 0.0001; the exact
				// game pose is then applied, unless another game has started.
				if (positionDistance <= 0.0001f && rotationDistance <= 0.0001f && rectDistance <= 0.0001f)
				{
					break;
				}
				yield return null;
			}
			if (gameId != controller.GameId) yield break;
			mainCamera.transform.position = controller.CameraGamePosition;
			mainCamera.rect = new Rect(0, 0, 1, 1);
			mainCamera.transform.eulerAngles = controller.CameraGameRotation;
		}

		public override void Update(float deltaTime)
		{
			UpdateSpeechBubble();
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				if (t.phase == TouchPhase.Ended)
					OnTouchUp(t.position);
			}
			// With autoRestart, the first Update starts a new game using the controller's hardcore
			// flag, and ignoreEvents stops it from starting again.
			if (autoRestart && !ignoreEvents) StartNewGame(controller.IsHardcore);
		}

		private void UpdateSpeechBubble()
		{
			MainMenuBinding m = controller.MainMenuBinding;
			// Maps the player's head from the game camera into the interface camera's world space,
			// with z set to 0 so the bubble sits on the UI plane.
			Vector3 viewportPoint = controller.CameraRepeater.Camera.WorldToViewportPoint(m.PlayerHead.position);
			Vector3 worldPoint = controller.CameraRepeater.InterfaceCamera.ViewportToWorldPoint(viewportPoint);
			worldPoint.z = 0;
			m.SpeechBubble.transform.position = worldPoint;
		}

		private void OnTouchUp(Vector3 position)
		{
			// Taps over a UI element are ignored; otherwise a 100-unit ray on the player layer
			// decides whether the tap starts a game.
			if (UICamera.hoveredObject != null || ignoreEvents) return;
			Ray ray = controller.CameraRepeater.Camera.ScreenPointToRay(position);
			if (Physics.Raycast(ray, 100, Constants.LayerPlayerMask))
			{
				StartNewGame(false);
			}
		}

		private void StartNewGame(bool isHardcore)
		{
			ignoreEvents = true;
			controller.SetState(new StartGameLevelState(controller, isHardcore));
			// The coroutine runs on the controller because this state is not a MonoBehaviour.
			controller.StartCoroutine(SwitchCamera());
		}

		public override void OnBackPressed()
		{
			if (ignoreEvents) return;
			ignoreEvents = true;
			// Saves before quitting.
			SerializationHelper.SaveGame();
			Application.Quit();
		}

		private void OnSettingsClicked(GameObject go)
		{
			if (ignoreEvents) return;
			ignoreEvents = true;
			controller.SetState(new SettingsLevelState(controller));
		}

		private void OnSkillsClicked(GameObject go)
		{
			if (ignoreEvents) return;
			ignoreEvents = true;
			controller.SetState(new SkillsLevelState(controller));
		}

		private void OnScoresClicked(GameObject go)
		{
			if (ignoreEvents) return;
			ignoreEvents = true;
			controller.SetState(new ScoresLevelState(controller));
		}

		private void OnPowersClicked(GameObject go)
		{
			if (ignoreEvents) return;
			ignoreEvents = true;
			controller.SetState(new PowersLevelState(controller));
		}

		private void OnFacebookClicked(GameObject go)
		{
		}

		public void ShowLoginButton(bool show)
		{
			controller.GameServicesBinding.ButtonGooglePlus.SetActive(show);
			controller.GameServicesBinding.Grid.repositionNow = true;
		}

		public void SetLoginButtonText(string key)
		{
			// The status icon is visible only while signed out.
			controller.GameServicesBinding.IconGooglePlusStatus.SetActive(!MainModel.Instance.GameServices.IsSignedIn);
		}

		public void OnLoginStateChanged(bool isLoggedIn)
		{
			controller.GameServicesBinding.IconGooglePlusStatus.SetActive(!isLoggedIn);
			if (!isLoggedIn) return;
			// Once logged in, scores are reported, and the game is saved when the achievement
			// report returns true.
			SocialProcessor.ReportScoresSafe(MainModel.Instance.GameServices);
			if (SocialProcessor.ReportAchievementsSafe(MainModel.Instance.GameServices))
			{
				SerializationHelper.SaveGame();
			}
		}
	}
}
