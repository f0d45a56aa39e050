/*
 * Shared values for the level and player: road dimensions, layer indices looked up by name when
 * the class is first used, bit masks built from them for physics queries, and fixed offsets for
 * the player model.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Common
{
    public static class Constants
    {
		public const float RoadOffset = 1f;
		public const float RoadWidth = 3f;

        /// <summary>
        /// Layer names must match the project's layer settings; NameToLayer returns -1 for an
        /// unknown name.
        /// </summary>
        public static readonly int LayerPlayer = LayerMask.NameToLayer("Player");
        /// <summary>
        /// Mask with only the player layer's bit set; layer 8 would give 256.
        /// </summary>
        public static readonly int LayerPlayerMask = 1 << LayerPlayer;
        public static readonly int LayerPickUp = LayerMask.NameToLayer("Pick Up");
        public static readonly int LayerPowerUp = LayerMask.NameToLayer("Power Up");
        public static readonly int LayerInterface = LayerMask.NameToLayer("GUI");

        public static readonly int LayerTrapForwardObstacle = LayerMask.NameToLayer("Trap Forward Obstacle");
        public static readonly int LayerTrapAbyss = LayerMask.NameToLayer("Trap Abyss");
        public static readonly int LayerTrapBottomKnives = LayerMask.NameToLayer("Trap Bottom Knives");
        public static readonly int LayerTrapSideKnives = LayerMask.NameToLayer("Trap Side Knives");
        public static readonly int LayerTrapFire = LayerMask.NameToLayer("Trap Fire");

		public static readonly int LayerTapTarget = LayerMask.NameToLayer("Tap Target");
		/// <summary>
		/// Bit mask for the tap target layer, for calls that take a mask instead of an index.
		/// </summary>
		public static readonly int LayerTapTargetMask = 1 << LayerTapTarget;

        public static readonly Vector3 InitialPosition = new Vector3(0, 0.2f, 0);
        public static readonly Vector3 ShadowPosition = new Vector3(0, -0.02f, -0.1f);
        public static readonly Vector3 ModelPosition = new Vector3(0, 0, 0.25f);
        public static readonly Vector3 ModelDeathPosition = new Vector3(0, 0, -0.35f);
        public const float DoubleTapTime = 0.5f;
    }
}
