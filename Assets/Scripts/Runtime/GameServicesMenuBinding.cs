/*
 * Holds references to the game-services menu panel, its buttons, status icon and grid; it contains
 * no logic.
 */
using UnityEngine;


namespace Assets.Scripts.Runtime
{
    public class GameServicesMenuBinding : MonoBehaviour
    {
        public GameObject Panel;
		public GameObject ButtonYes;
		public GameObject ButtonNo;
		public GameObject ButtonLeaderboards;
		public GameObject ButtonAchievements;
		public GameObject ButtonGooglePlus;
		public GameObject IconGooglePlusStatus;
		public UIGrid Grid;
		public GameObject ButtonFacebook;
    }
}
