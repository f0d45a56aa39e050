/*
 * Pairs a power-up type with its icon, shown while that power is selected.
 */
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    [System.Serializable]
    public class PowerIconBinding
    {
        public PowerUpType Type;
        public GameObject Icon;
    }
}
