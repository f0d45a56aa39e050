namespace Assets.Scripts.Helper
{
    public delegate void ShowButtonCallbackDelegate(bool show);

    public delegate void ButtonTextCallbackDelegate(string key);

    /// <summary>
    /// The games service (sign-in, leaderboards, achievements) as the menus use it.
    /// </summary>
    public interface IGameServices
    {
        void SetCallback(IGameServicesCallback callback);
        void Initialize(bool autoLogin);
        void ToggleLoginState();
        bool IsSignedIn { get; }
        void ShowLeaderboards();
        void ShowAchievements();
        void ReportScore(string id, int score);
        void UnlockAchievement(string id);
        bool IsOperationInProgress { get; }
        void OnSignInFailed();
        void OnSignInSucceeded();
    }

    /// <summary>
    /// What the games service tells the menu showing its login button.
    /// </summary>
    public interface IGameServicesCallback
    {
        void ShowLoginButton(bool show);
        void SetLoginButtonText(string key);
        void OnLoginStateChanged(bool isLoggedIn);
    }
}
