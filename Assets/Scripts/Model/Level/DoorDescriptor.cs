/*
 * Animates a two-leaf door. Activate resets it closed with all colliders on. Open starts a
 * one-time swing and plays its sound when sound is on. Update rotates the leaves to -90 and 90
 * degrees over OpenTime, then disables the leaf colliders.
 */
using Assets.Scripts.Helper;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
    public class DoorDescriptor : MonoBehaviour
    {
        public Transform LeftPart;
        public Collider LeftCollider;
        public Transform RightPart;
        public Collider RightCollider;
        public float OpenTime;
        public Collider TapCollider;

        [HideInInspector]
        public bool Opened;

        private float elapsedTime;

        public void Activate()
        {
            LeftPart.localEulerAngles = Vector3.zero;
            RightPart.localEulerAngles = Vector3.zero;
            elapsedTime = 0f;
            Opened = false;
            TapCollider.enabled = true;
            LeftCollider.enabled = true;
            RightCollider.enabled = true;
        }

        public void Open()
        {
            if (Opened)
            {
                return;
            }

            // The tap collider is disabled at once to stop repeated taps, and Opened makes later
            // calls return early.
            TapCollider.enabled = false;
            Opened = true;
            elapsedTime = 0f;
            
            if (!SerializationHelper.PlayerModel.SoundOn)
            {
                return;
            }

            audio.Stop();
            audio.timeSamples = 0;
            audio.Play();
        }

        public void Update()
        {
            if (!Opened || elapsedTime >= OpenTime)
            {
                return;
            }

            elapsedTime += Time.deltaTime;
            // Lerp clamps its factor, so the last frame lands exactly on -90 and 90; with OpenTime
            // 0.5, each leaf is at 45 degrees after 0.25 s.
            LeftPart.localEulerAngles = Vector3.Lerp(Vector3.zero, new Vector3(0f, -90f, 0f), elapsedTime / OpenTime);
            RightPart.localEulerAngles = Vector3.Lerp(Vector3.zero, new Vector3(0f, 90f, 0f), elapsedTime / OpenTime);

            if (elapsedTime >= OpenTime)
            {
                LeftCollider.enabled = false;
                RightCollider.enabled = false;
            }
        }
    }
}
