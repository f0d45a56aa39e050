/*
 * Spins its transform by Velocity degrees per second, starting from a random turn of up to 360
 * degrees around Velocity's direction.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public class Rotate : MonoBehaviour
    {
        public Vector3 Velocity;

        private Transform t;

        private void Awake()
        {
            t = transform;
        }

        private void Start()
        {
            t.Rotate(Velocity.normalized * Random.Range(0f, 360f));
        }

        private void Update()
        {
            t.Rotate(Velocity * Time.deltaTime);
        }
    }
}
