/*
 * Drives game-services sign-in and score, achievement and leaderboard calls through a Java
 * controller object read from the current activity's gameServicesController field. Three flags
 * track state: initialized makes Initialize act once, operationInProgress blocks toggling while
 * connectUser is pending, and signedIn gates every service call. OnSignInSucceeded and
 * OnSignInFailed end a pending connect and update the attached callback's button and login state.
 */
using GameModel;
using GameSerializer;
using UnityEngine;

namespace Assets.Scripts.Helper
{
	public class AndroidGameServices : IGameServices
	{
		private readonly AndroidJavaObject controller;

		private IGameServicesCallback callback;
		private bool initialized;
		private bool operationInProgress;
		private bool signedIn;

		public AndroidGameServices()
		{
			var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity = player.GetStatic<AndroidJavaObject>("currentActivity");

			controller = activity.Get<AndroidJavaObject>("gameServicesController");
			callback = new GameServicesNullCallback();
		}

		public void SetCallback(IGameServicesCallback callback)
		{
			// A null argument is replaced by the do-nothing callback, so callback is never null.
			// The current state is replayed so that a newly attached UI matches it.
			this.callback = callback ?? new GameServicesNullCallback();
			this.callback.ShowLoginButton(!operationInProgress);
			this.callback.SetLoginButtonText(signedIn ? "Google Plus Logout" : "Google Plus Login");
			this.callback.OnLoginStateChanged(signedIn);
		}

		public void Initialize(bool autoLogin)
		{
			Debug.Log("C# AndroidGameServices.Initialize " + autoLogin);
			if (initialized)
			{
				callback.ShowLoginButton(!operationInProgress);
				callback.SetLoginButtonText(signedIn ? "Google Plus Logout" : "Google Plus Login");
				return;
			}

			initialized = true;

			// With auto-login the button stays hidden until the connect attempt reports back.
			callback.ShowLoginButton(!autoLogin);
			if (!autoLogin)
			{
				callback.SetLoginButtonText(signedIn ? "Google Plus Logout" : "Google Plus Login");
				return;
			}

			controller.Call("connectUser");
			operationInProgress = true;
		}

		public void ToggleLoginState()
		{
			if (operationInProgress)
				return;

			Debug.Log("C# OnButtonClicked()");
			// Logout is immediate and stops future auto-login, while login only completes in
			// OnSignInSucceeded or OnSignInFailed.
			if (signedIn)
			{
				controller.Call("disconnectUser");
				signedIn = false;
				callback.ShowLoginButton(true);
				callback.SetLoginButtonText("Google Plus Login");
				callback.OnLoginStateChanged(false);
				SerializationHelper.PlayerModel.Social.GooglePlusAutoLogin = false;
			}
			else
			{
				callback.ShowLoginButton(false);
				controller.Call("connectUser");
				operationInProgress = true;
			}
		}

		public void OnSignInFailed()
		{
			operationInProgress = false;
			signedIn = false;
			callback.ShowLoginButton(true);
			callback.SetLoginButtonText("Google Plus Login");
			callback.OnLoginStateChanged(false);
		}

		public void OnSignInSucceeded()
		{
			operationInProgress = false;
			signedIn = true;
			callback.ShowLoginButton(true);
			callback.SetLoginButtonText("Google Plus Logout");
			callback.OnLoginStateChanged(true);
			// Success sets the saved auto-login flag, the counterpart of ToggleLoginState clearing
			// it.
			SerializationHelper.PlayerModel.Social.GooglePlusAutoLogin = true;
		}

		public bool IsSignedIn
		{
			get { return signedIn; }
		}

		public void ReportScore(string id, int score)
		{
			// Calls made while signed out are dropped silently.
			if (signedIn)
				controller.Call("saveScore", id, score);
		}

		public void UnlockAchievement(string id)
		{
			if (signedIn)
				controller.Call("unlockAchievement", id);
		}

		public void ShowLeaderboards()
		{
			if (signedIn)
				controller.Call("showLeaderboards");
		}

		public void ShowAchievements()
		{
			if (signedIn)
				controller.Call("showAchievements");
		}

		public bool IsOperationInProgress
		{
			get { return operationInProgress; }
		}
	}
}
