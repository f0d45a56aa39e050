/*
 * Serializable inspector entry linking a power-up type to its sound, costs, effect multiplier and
 * text and icon keys. The controller maps entries by Type.
 */
namespace Assets.Scripts.Model.Player
{
    [System.Serializable]
    public class PowerUpBinding
    {
        public GameModel.PowerUpType Type;
        public string SoundKey;
        public bool IsSelectable;

        public float PurchaseCost;
        public float BoostCost;
        /// <summary>
        /// Multiplier applied when an activation spends a charge.
        /// </summary>
        public float Effect;

        public string NameKey;
        public string DescKey;
        public string IconKey;
    }
}
