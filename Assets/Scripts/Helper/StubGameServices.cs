/*
 * IGameServices implementation that does nothing and always reports being signed out and idle, so
 * callers such as SocialProcessor return before sending anything.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public class StubGameServices : IGameServices
    {
        private IGameServicesCallback callback;

        public void SetCallback(IGameServicesCallback callback)
        {
            // A null callback is replaced with GameServicesNullCallback, so the three calls below
            // have a target; the login button is hidden and the state reported as logged out right
            // away.
            this.callback = callback ?? new GameServicesNullCallback();
            this.callback.ShowLoginButton(false);
            this.callback.SetLoginButtonText("Google Plus Logout");
            this.callback.OnLoginStateChanged(false);
        }

		public void Initialize(bool autoLogin) { }

        public void ToggleLoginState() { }

        public ShowButtonCallbackDelegate ShowButtonCallback { get; set; }
        public ButtonTextCallbackDelegate ButtonTextCallback { get; set; }

		public void OnSignInFailed() { }
        public void OnSignInSucceeded() { }

        public bool IsSignedIn { get { return false; } }

        public void ReportScore(string id, int score) { }

        public void ShowLeaderboards() { }

        public void UnlockAchievement(string id) { }

        public void ShowAchievements() { }
        public bool IsOperationInProgress { get { return false; } }
    }
}
