/*
 * Callback whose members do nothing, used when AndroidGameServices has no callback attached.
 */
namespace Assets.Scripts.Helper
{
	class GameServicesNullCallback : IGameServicesCallback
	{
		public void ShowLoginButton(bool show) { }

		public void SetLoginButtonText(string key) { }

		public void OnLoginStateChanged(bool isLoggedIn) { }
	}
}
