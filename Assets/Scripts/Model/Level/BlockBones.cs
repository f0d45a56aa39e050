/*
 * Per-block data: an index plus entry and exit points as vectors.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class BlockBones : MonoBehaviour
	{
        public int Index;
        public Vector3 Enter;
        public Vector3 Exit;
	}
}
