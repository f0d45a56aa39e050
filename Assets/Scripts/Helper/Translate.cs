/*
 * Moves its transform back and forth between its starting local position and TargetLocalPosition
 * along a sine curve, with a random phase per instance.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public class Translate : MonoBehaviour
    {
        public float Velocity;
        public Vector3 TargetLocalPosition;

        private Transform t;
        private Vector3 sourceLocalPosition;
        private float cumulativeTime;
        private float repeatableTime;

        private void Awake()
        {
            t = transform;
            sourceLocalPosition = t.localPosition;
        }

        private void Start()
        {
            repeatableTime = Random.Range(0f, 10f);

            t.localPosition = Vector3.Lerp(
                sourceLocalPosition,
                TargetLocalPosition,
                Mathf.Sin(Mathf.PI * repeatableTime / 10f));
        }

        private void Update()
        {
            // Phase wraps in [0, 10), and sin(pi*phase/10) rises from 0 to 1 and back, so one
            // round trip takes 10/Velocity seconds; Velocity 2 gives 5 seconds.
            repeatableTime = Mathf.Repeat(repeatableTime + Velocity * Time.deltaTime, 10f);

            t.localPosition = Vector3.Lerp(
                sourceLocalPosition,
                TargetLocalPosition,
                Mathf.Sin(Mathf.PI * repeatableTime / 10f));
        }
    }
}
