/*
 * Marks the player's vote as cast and disabled, saves the game before leaving the app, then opens
 * the store listing link.
 */
using Assets.Scripts.Helper;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public static class RateHelper
    {
        public static void Rate( PlayerModel playerModel)
        {
            playerModel.Social.DisabledVote = true;
            playerModel.Social.CastedVote = true;
            SerializationHelper.SaveGame();
            Application.OpenURL("market://details?id=com.RalmeNo.Raider");
        }
    }
}
