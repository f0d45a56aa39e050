/*
 * Pushes the saved player's progress to a game-services backend and to Facebook. Each public
 * method wraps a private one in a try/catch that only logs, so reporting failures never reach the
 * game; the private ones return early when the player is not signed in. Values come straight from
 * SerializationHelper.PlayerModel, and achievement reporting also writes progress markers into its
 * Social fields without saving them.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Helper;
using Facebook;
using UnityEngine;
using GameModel;

namespace Assets.Scripts.Helper
{
    public static class SocialProcessor
    {
        public static void ReportScoresSafe(IGameServices gameServices)
        {
            try
            {
                ReportScores(gameServices);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Sends five leaderboard values; lifetime distance is cast to int, so 1234.9 is reported
        /// as 1234.
        /// </summary>
        private static void ReportScores(IGameServices gameServices)
        {
            if (!gameServices.IsSignedIn)
            {
                return;
            }

            var playerModel = SerializationHelper.PlayerModel;

            // distance
            gameServices.ReportScore("YOUR_LEADERBOARD_DISTANCE_RECORD_ID", playerModel.DistanceScore.Get());

            // pure
            gameServices.ReportScore("YOUR_LEADERBOARD_PURE_DISTANCE_RECORD_ID", playerModel.PureScore.Get());

            // hardcore
            gameServices.ReportScore("YOUR_LEADERBOARD_HARDCORE_CONFIGURATION_ID", playerModel.HardcoreScore.Get());

            // coins
            gameServices.ReportScore("YOUR_LEADERBOARD_COINS_COLLECTED_ID", playerModel.CurrencyMainLifetime);

            // collected distance
            gameServices.ReportScore("YOUR_LEADERBOARD_DISTANCE_COLLECTED_ID", (int)playerModel.LifetimeDistance);
        }

        public static bool ReportAchievementsSafe(IGameServices gameServices)
        {
            try
            {
                return ReportAchievements(gameServices);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }

            // Reached only after an exception, so a failed report reads as no change.
            return false;
        }

        private static bool ReportAchievements(IGameServices gameServices)
        {
            if (!gameServices.IsSignedIn)
            {
                return false;
            }

            var playerModel = SerializationHelper.PlayerModel;

            // Flag returned to the caller; 1 means at least one Social field was written in this
            // call.
            int dirty = 0;

            // powers
            var powersUnlockedCount = 0;
            foreach (var powerUpType in PowerUpTypeExt.All)
            {
                bool powerUpPurchased;
                // Power-ups missing from the dictionary count as not purchased.
                if (playerModel.PurchasedPowerUp.TryGetValue(powerUpType, out powerUpPurchased))
                {
                    if (powerUpPurchased)
                    {
                        powersUnlockedCount++;
                    }
                }
            }

            // Four or more purchased power-ups unlock the achievement; the unlock is sent again on
            // every call while this holds.
            if (powersUnlockedCount >= 4)
            {
                gameServices.UnlockAchievement("YOUR_ACHIEVEMENT_POWER_GAL_ID");
                playerModel.Social.AllPowersUnlocked = true;
                dirty = 1;
            }

            // distance
            var pureScore = playerModel.PureScore.Get();
            // Thresholds are independent ifs, so one call sends every tier reached: a pure score
            // of 12000 unlocks the first three.
            if (pureScore >= 1000)
            {
                gameServices.UnlockAchievement("YOUR_ACHIEVEMENT_LIGHT_RUNNING_ID");
            }
            if (pureScore >= 5000)
            {
                gameServices.UnlockAchievement("YOUR_ACHIEVEMENT_SPORTSMAN_ID");
            }
            if (pureScore >= 10000)
            {
                gameServices.UnlockAchievement("YOUR_ACHIEVEMENT_BIKE_MAN_ID");
            }
            if (pureScore >= 15000)
            {
                gameServices.UnlockAchievement("YOUR_ACHIEVEMENT_LIGHT_FOOT_ID");
            }
            if (pureScore >= 20000)
            {
                gameServices.UnlockAchievement("YOUR_ACHIEVEMENT_FIRE_FOOT_ID");
            }

            // Records the current pure score as reached, whether or not any tier was passed.
            playerModel.Social.PureDistanceUnlocked = pureScore;
            dirty = 1;

            // Only runs when lifetime distance has grown past the stored marker; the marker keeps
            // the truncated int value.
            if (playerModel.LifetimeDistance > playerModel.Social.LifetimeDistanceUnlocked)
            {
                if (playerModel.LifetimeDistance >= 250000)
                {
                    gameServices.UnlockAchievement("YOUR_ACHIEVEMENT_CURIOUS_APE_ID");
                }
                playerModel.Social.LifetimeDistanceUnlocked = (int)playerModel.LifetimeDistance;
                dirty = 1;
            }

            // Same pattern for lifetime coins: checked only when the total exceeds the stored
            // marker.
            if (playerModel.CurrencyMainLifetime > playerModel.Social.LifetimeCoinsUnlocked)
            {
                if (playerModel.CurrencyMainLifetime >= 50000)
                {
                    gameServices.UnlockAchievement("YOUR_ACHIEVEMENT_STINGY_GUY_ID");
                }
                playerModel.Social.LifetimeCoinsUnlocked = playerModel.CurrencyMainLifetime;
                dirty = 1;
            }

            return dirty == 1;
        }

        public static void ReportFacebookScore(int score)
        {
            try
            {
                ReportFacebookScoreUnsafe(score);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private static void ReportFacebookScoreUnsafe(int score)
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }

            // Scores under 100 are not posted; for example 99 returns here while 100 is sent.
            if (score < 100)
            {
                return;
            }

            // The Graph API request carries the score and the current access token as form fields.
            var scoreData = new Dictionary<string, string>
            {
                { "score", score.ToString() },
                { "access_token", FB.AccessToken }
            };

            Debug.Log("Reporting score " + score);

            // The POST does not block; its outcome only reaches Callback, which logs it.
            FB.API("/me/scores", HttpMethod.POST, Callback, scoreData);
        }

        private static void Callback(FBResult result)
        {
            Debug.Log("Facebook score response: " + result.Text);
            // The result is disposed after its text is logged and not used after that.
            result.Dispose();
        }
    }
}
