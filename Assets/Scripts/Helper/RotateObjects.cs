/*
 * Spins every transform in Objects by Velocity degrees per second, after giving each a random
 * starting turn of Velocity times a value from 0 to 360.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public class RotateObjects : MonoBehaviour
    {
        public Vector3 Velocity;
        public Transform[] Objects;

        private void Start()
        {
            foreach (var t in Objects)
            {
                t.Rotate(Velocity * Random.Range(0f, 360f));
            }
        }

        private void Update()
        {
            foreach (var t in Objects)
            {
                t.Rotate(Velocity * Time.deltaTime);
            }
        }
    }
}
