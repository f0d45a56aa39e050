/*
 * Keeps this object facing the same direction as the camera, and recomputes it only when the
 * camera's rotation changes. It falls back to the object named Main Camera when no camera is
 * assigned.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public class BillBoard : MonoBehaviour
    {
        public Camera Camera;

        private Transform cachedTransform;
        private Transform cameraTransform;
        private Quaternion cameraRotation;

        private void Awake()
        {
            this.cachedTransform = transform;

            if (Camera == null)
                Camera = GameObject.Find("Main Camera").GetComponent<Camera>();

            cameraTransform = Camera.transform;
        }

        private void OnEnable()
        {
            cameraRotation = Quaternion.identity;
        }

        // Update is called once per frame
        void Update()
        {
            if (cameraRotation == cameraTransform.rotation)
                return;

            cameraRotation = cameraTransform.rotation;

            // Looking at a point one unit along the camera's forward axis gives the object the
            // camera's forward direction, with world up.
            cachedTransform.LookAt(transform.position + cameraRotation * Vector3.forward, Vector3.up);
        }
    }
}
