/*
 * Puts the camera at its full-screen menu pose and hides every menu panel, then starts Facebook
 * init, whose callback sets the flag that Update waits on. Update moves to the next state only
 * after three things hold in order: the pools have loaded, the countdown has run out, and Facebook
 * init has finished. Which state comes next depends on a saved one-time flag.
 */
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
    /// <summary>
    /// Start-up state: it waits for pools to load, at least 1 second, and Facebook init, then goes
    /// to the game-services query (first launch only) or the main menu.
    /// </summary>
    public class InitializeGameLevelState : InterfaceLevelState
    {
        /// <summary>
        /// Seconds still to wait. The count starts only once PoolSetup.LoadBarriers reaches zero.
        /// </summary>
        private float pause;

        public InitializeGameLevelState(LevelController controller) : base(controller)
        {
            pause = 1f;
        }

        public override void PostInitialize()
        {
            controller.CameraRepeater.transform.rotation = Quaternion.identity;

            Camera camera = controller.CameraRepeater.Camera;
            camera.transform.position = controller.CameraMenuPosition;
            camera.rect = new Rect(0f, 0f, 1f, 1f);
            camera.transform.eulerAngles = controller.CameraMenuRotation;

            controller.EnvironmentLight.color = Color.white;

            controller.GameMenuBinding.Panel.SetActive(false);
            controller.GameMenuBinding.PanelGameOver.SetActive(false);
            controller.PauseMenuBinding.Panel.SetActive(false);
            controller.GameMenuBinding.ShowBestScore(false);

            MainMenuBinding binding = controller.MainMenuBinding;
            binding.PanelSettings.SetActive(false);
            binding.PanelSkills.SetActive(false);
            binding.PanelScores.SetActive(false);
            binding.PanelPowers.SetActive(false);
            binding.Panel.SetActive(false);

            binding.ButtonPowers.SetActive(false);
            binding.ButtonPowers.collider.enabled = false;

            controller.GameServicesBinding.Panel.SetActive(false);

            // FacebookInitialized is set by OnInitComplete; until then Update never leaves this
            // state.
            FB.Init(OnInitComplete, null, null);
        }

        public override void Update(float deltaTime)
        {
            // The 1 second pause counts down only after all pools have loaded.
            if (PoolSetup.LoadBarriers > 0)
            {
                return;
            }

            // While Facebook init is pending, pause keeps dropping below zero on later frames.
            // Only its sign is checked, so the extra time does no harm.
            pause -= deltaTime;
            if (pause > 0f)
            {
                return;
            }

            if (ignoreEvents || !MainModel.Instance.FacebookInitialized)
            {
                return;
            }

            // Both branches below call SetState, so this block runs once for this state instance.
            MainModel.Instance.Sounds.UpdateAfterInit();

            SocialData playerSocialModel = SerializationHelper.PlayerModel.Social;
            // The query is shown only once; after that the saved auto-login choice is used.
            if (!playerSocialModel.GooglePlusAutoLoginOnce)
            {
                // The flag is set before switching state, so the query state is chosen at most
                // once. Nothing is saved here.
                playerSocialModel.GooglePlusAutoLoginOnce = true;
                controller.SetState(new QueryGameServicesLevelState(controller));
            }
            else
            {
                // Without the query, game services start with the auto-login choice that was
                // stored earlier.
                MainModel.Instance.GameServices.Initialize(playerSocialModel.GooglePlusAutoLogin);
                controller.SetState(new MainMenuLevelState(controller, false));
            }
        }


        public override void OnBackPressed()
        {
            if (!ignoreEvents)
            {
                // During start-up, Back quits the application unless ignoreEvents is set.
                Application.Quit();
            }
        }

        private void OnInitComplete()
        {
            Debug.Log("C# Facebook OnInitComplete");
            MainModel.Instance.FacebookInitialized = true;
            // The install is published only after the initialized flag is set. Its result is
            // handled in PublishInstallCallback.
            FB.PublishInstall(PublishInstallCallback);
        }

        private void PublishInstallCallback(FBResult result)
        {
            Debug.Log("C# Publish Install; Text: " + result.Text + "; Error: " + result.Error);
            // The result is disposed right after its text and error are logged.
            result.Dispose();
        }
    }
}
