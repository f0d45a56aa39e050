/*
 * Handles the end of a run. In auto-respawn mode, which LevelController uses for the tutorial, the
 * buttons stay hidden and Update respawns the player after two seconds. Otherwise PostInitialize
 * records the score, saves, prices a respawn and shows the game-over panel. Respawning restores
 * the player and returns control to the state that was active before game over. Quit and replay
 * start a new game and show an interstitial, and ignoreEvents lets only one of these outcomes run.
 */
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Player;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
    public class GameOverLevelState : InterfaceLevelState
    {
        /// <summary>
        /// The state that was running when the game ended; a respawn returns to it.
        /// </summary>
        private readonly LevelState prevState;
        private readonly bool autoRespawn;

        private float autoRespawnTime;

        private int respawnPrice;

        private int score;

        public GameOverLevelState(LevelController controller, LevelState prevState, bool autoRespawn)
            : base(controller)
        {
            this.prevState = prevState;
            this.autoRespawn = autoRespawn;

            if (autoRespawn)
            {
                autoRespawnTime = 2f;
            }
        }

        public override void PostInitialize()
        {
            GameMenuBinding binding = controller.GameMenuBinding;
            binding.ButtonPause.SetActive(false);
            // Recycling stays paused while this screen is up and is resumed only on respawn.
            this.controller.Model.PauseRecycle();

            if (autoRespawn)
            {
                binding.ButtonGameOverReplay.SetActive(false);
                binding.ButtonGameOverQuit.SetActive(false);
                binding.ButtonGameOverRespawn.SetActive(false);
                return;
            }

            PlayerModel playerModel = SerializationHelper.PlayerModel;
            
            score = playerModel.UpdateScore(controller.Player.GetScoreCoeff(), controller.IsHardcore);
            SerializationHelper.SaveGame();

            binding.PanelGameOver.SetActive(true);

            UIEventListener.Get(binding.ButtonGameOverQuit).onClick = OnQuitClicked;
            UIEventListener.Get(binding.ButtonGameOverRespawn).onClick = OnRespawnClicked;
            UIEventListener.Get(binding.ButtonGameOverReplay).onClick = OnReplayClicked;

            int skillLevel = playerModel.GetSkill(SkillType.ReducedRespawnCost);
            SkillBinding skillBinding = this.controller.Player.MapSkills[SkillType.ReducedRespawnCost];
            // The price is 1 plus one per earlier respawn, minus the skill discount, truncated and
            // kept at least 1. For example, two respawns with a 0.5 discount give 1 + 2 - 0.5 =
            // 2.5, stored as 2.
            float reducedPrice = skillLevel == 0 ? 0f : skillBinding.PerPointValues[skillLevel - 1];
            float priceF = 1f + playerModel.Game.RespawnCount - reducedPrice;
            respawnPrice = Mathf.Max(1, (int)priceF);

            binding.LabelGameOverCoins.text = StringPool.GetSimpleNumber(playerModel.CurrencyGreater);
            binding.LabelGameOverPrice.text = string.Format(MainModel.GetLocal("Respawn Price Format"), respawnPrice);

            binding.WindowGameOverResults.SetActive(false);
            binding.ButtonGameOverReplay.SetActive(true);
            binding.LabelGameOverQuit.text = MainModel.GetLocal("Back");
            binding.LabelGameOverCoins.gameObject.SetActive(true);
            binding.ButtonGameOverReplay.SetActive(true);
            binding.ButtonGameOverQuit.SetActive(true);

            binding.ButtonGameOverRespawn.SetActive(!controller.IsHardcore);
        }

        public override void Destroy()
        {
            GameMenuBinding binding = controller.GameMenuBinding;
            UIEventListener.Get(binding.ButtonGameOverQuit).onClick = null;
            UIEventListener.Get(binding.ButtonGameOverRespawn).onClick = null;
        }

        private void OnQuitClicked(GameObject go)
        {
            if (ignoreEvents)
            {
                return;
            }

            // This flag is set before the new game starts, so a second click or back press is
            // ignored.
            ignoreEvents = true;
            SocialProcessor.ReportFacebookScore(score);
            controller.StartNewGame(false);
            MainModel.Instance.AdSupport.ShowInterstitial(false);
        }

        private void OnReplayClicked(GameObject go)
        {
            if (ignoreEvents)
            {
                return;
            }

            ignoreEvents = true;
            SocialProcessor.ReportFacebookScore(score);
            controller.StartNewGame(true);
            MainModel.Instance.AdSupport.ShowInterstitial(true);
        }

        private void OnRespawnClicked(GameObject go)
        {
            if (ignoreEvents)
            {
                return;
            }

            if (!autoRespawn)
            {
                PlayerModel playerModel = SerializationHelper.PlayerModel;
                // With too little currency, the method returns before ignoreEvents is set, so
                // another button can still be picked.
                if (playerModel.CurrencyGreater < respawnPrice)
                {
                    return;
                }

                playerModel.CurrencyGreater -= respawnPrice;
                controller.GameMenuBinding.PanelGameOver.SetActive(false);
            }

            ignoreEvents = true;

            controller.VelocityBoostTime = 0f;
            controller.Player.SetHorizontalActionState(new StartHorizontalState(controller.Player, false, true));
            // Paid respawns get 10 seconds of immunity; auto respawns get 0.25.
            controller.Player.ImmuneTime = autoRespawn ? 0.25f : 10f;
            controller.Player.SetVerticalActionState(new IdleVerticalState(controller.Player));
            controller.Player.ResetInput();
            // Keeps only 30 percent of the speed gained above base velocity.
            controller.ReduceCurrentVelocity(0.7f);
            controller.Model.ResumeRecycle();
            controller.ReturnToState(prevState);
            controller.GameMenuBinding.ButtonPause.SetActive(true);
            GameData gameData = SerializationHelper.PlayerModel.Game;
            gameData.Energy = 0f;

            if (!autoRespawn)
            {
                // Only paid respawns raise the count, and with it the next price.
                gameData.RespawnCount++;
            }

            SerializationHelper.SaveGame();
        }

        public override void OnBackPressed()
        {
            // In the manual screen, back acts like quit; in auto mode it is ignored so the
            // countdown can finish.
            if (!autoRespawn && !ignoreEvents)
            {
                OnQuitClicked(null);
            }
        }

        public override void Update(float deltaTime)
        {
            if (!autoRespawn || ignoreEvents)
            {
                return;
            }

            // Counts down the two seconds set in the constructor, then runs the respawn without
            // charge.
            autoRespawnTime -= deltaTime;
            if (autoRespawnTime <= 0f)
            {
                OnRespawnClicked(null);
            }
        }
    }
}
