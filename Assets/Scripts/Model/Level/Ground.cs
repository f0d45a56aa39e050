/*
 * Holds inspector-set values for a ground object; no behaviour is defined here.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
    public class Ground : MonoBehaviour
    {
        public GameObject InitialSprite;
        public int X1, X2;
        public float W;
        public int Y1, Y2;
        public float H;
        public int Split;
    }
}
