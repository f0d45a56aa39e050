/*
 * Unity component that holds an array of path nodes assigned in the inspector.
 */
using GameModel;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Model.Level
{
	public class SegmentModel : MonoBehaviour
	{
		public PathNode[] Sequence;
	}
}
