/*
 * Runs the Facebook login button: an optional automatic login at start, toggling between login and
 * logout on click, and fetching the user's first name after login. Start waits for the SDK and for
 * any pending game-services operation, so the two sign-ins never overlap. IsConnectInProgress
 * blocks clicks until LoginCallback arrives. The saved FacebookAutoLogin flag is set on login and
 * cleared on logout, and the game is saved only when the flag changes.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Runtime;
using Facebook;
using Facebook.MiniJSON;
using GameSerializer;
using UnityEngine;
using Object = System.Object;

namespace Assets.Scripts.Helper
{
public class FacebookController : MonoBehaviour
{
	public GameObject ButtonLogin;
	public GameObject IconLoginStatus;
	public UIGrid Grid;
	
	private bool isConnected;
	private bool isWaitingMaintenanceCallback;

	public bool IsConnectInProgress { get; private set; }

	public string UserName { get; private set; }

	// Use this for initialization
	private IEnumerator Start()
	{
		while (!MainModel.Instance.FacebookInitialized)
			yield return new WaitForSeconds(1);

		UIEventListener.Get(ButtonLogin).onClick = OnLoginClick;

		isConnected = false;

		if (SerializationHelper.PlayerModel.Social.FacebookAutoLogin)
		{
			SetVisibility(false);
			// The automatic login is delayed five seconds, then further while a game-services
			// operation is pending.
			yield return new WaitForSeconds(5.0f);

			while (MainModel.Instance.GameServices.IsOperationInProgress)
				yield return new WaitForSeconds(1);

			IsConnectInProgress = true;
			FB.Login("basic_info,publish_actions", LoginCallback);
		}
		else
		{
			IsConnectInProgress = false;
			SetVisibility(true);
		}
	}

	private void OnLoginClick(GameObject obj)
	{
		if (IsConnectInProgress || MainModel.Instance.GameServices.IsOperationInProgress)
			return;

		if (isConnected)
		{
			isConnected = false;
			FB.Logout();
			SetVisibility(true);

			if (SerializationHelper.PlayerModel.Social.FacebookAutoLogin)
			{
				SerializationHelper.PlayerModel.Social.FacebookAutoLogin = false;
				SerializationHelper.SaveGame();
			}
		}
		else
		{
			IsConnectInProgress = true;
			SetVisibility(false);
			FB.Login("basic_info,publish_actions", LoginCallback);
		}
	}

	private void LoginCallback(FBResult result)
	{
		Debug.Log("C# LoginCallback Text: " + result.Text + "; Error: " + result.Error);
		result.Dispose();

		if (!FB.IsLoggedIn)
		{
			isConnected = false;
			IsConnectInProgress = false;
			SetVisibility(true);
			// A failed login also stops the name-fetching coroutine if one is running.
			StopAllCoroutines();
			return;
		}

		ProcessLoggedIn();
	}

	private void ProcessLoggedIn()
	{
		IsConnectInProgress = false;
		isConnected = true;
		SetVisibility(true);
		StartCoroutine(MaintenanceCoroutine());

		if (SerializationHelper.PlayerModel.Social.FacebookAutoLogin)
			return;

		SerializationHelper.PlayerModel.Social.FacebookAutoLogin = true;
		SerializationHelper.SaveGame();
	}

	private void SetVisibility(bool visible)
	{
		ButtonLogin.SetActive(visible);
		// The status icon shows whenever not connected, whatever the visible argument is. The grid
		// is laid out again because its children changed.
		IconLoginStatus.SetActive(!isConnected);
		Grid.repositionNow = true;
	}

	private IEnumerator MaintenanceCoroutine()
	{
		Debug.Log("Started Facebook maintenance");
		// Repeats the request until a non-empty first name arrives or the session ends. Each wait
		// checks every five seconds for the callback.
		while (FB.IsLoggedIn && (UserName == null || UserName.Length == 0))
		{
			isWaitingMaintenanceCallback = true;
			FB.API("/me?fields=first_name", HttpMethod.GET, MaintenanceCoroutineCallback);

			while (isWaitingMaintenanceCallback)
				yield return new WaitForSeconds(5);
		}
	}

	private void MaintenanceCoroutineCallback(FBResult result)
	{
        try
        {
            Debug.Log("Response from Facebook: " + result.Text);
            var miniJson = (Dictionary<string, Object>)Json.Deserialize(result.Text);
            UserName = miniJson["first_name"].ToString();
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Can't deserialize Facebook result: " + ex);
        }
        finally
        {
            // Cleared in finally so that a failed parse still releases the waiting loop, which
            // then sends the request again.
            isWaitingMaintenanceCallback = false;
            result.Dispose();
        }
	}
}
}
