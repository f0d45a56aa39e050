/*
 * Holds a pooled power-up's links and applies it on pickup: Activate records the owning road and
 * randomly flips the spin direction, and Apply passes Type to the player controller, detaches the
 * object from its road and only then returns it to the pool.
 */
using Assets.Scripts.Model.Level;
using Assets.Scripts.Runtime;
using UnityEngine;
using Assets.Scripts.Helper;

namespace Assets.Scripts.Model.Player
{
    public class PowerUpModel : MonoBehaviour
    {
        [HideInInspector]
        public PoolObject PoolObject;
        [HideInInspector]
        public PoolObject ParentRoad;

        public Rotate Rotate;
        public GameModel.PowerUpType Type;

        private void Awake()
        {
            if (rigidbody && rigidbody.isKinematic == false)
            {
                Debug.Log("non kinematic rigidbody on power-up: " + name);
            }
        }

        public void Activate(PoolObject parentRoad)
        {
            ParentRoad = parentRoad;
            Rotate.Velocity *= Random.value <= 0.5f ? -1 : 1;
        }
		
        public void Apply()
        {
            // An object already back in the pool is skipped, so a second pickup of the same
            // power-up does nothing.
            if (PoolObject.IsInPool)
            {
                return;
            }
            MainModel.Instance.PlayerController.ActivatePowerUp(Type, false);
            ParentRoad.RoadModel.Children.Remove(PoolObject);
            PoolObject.ReturnToPool(false);
        }
    }
}
