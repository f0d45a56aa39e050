/*
 * Disables itself in Start, so Unity stops calling its per-frame methods.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public class ScreenshotHelper : MonoBehaviour
    {
        private static int counter;

        private void Start()
        {
            enabled = false;
        }

    }
}
