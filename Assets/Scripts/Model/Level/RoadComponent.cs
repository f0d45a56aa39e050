/*
 * Holds a road's look-at, gap and decoration transforms, set in the inspector.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class RoadComponent : MonoBehaviour
	{
		public Transform[] LookAtTransforms;
		public Transform[] GapObjects;
		public bool FullSideGap;
		public Transform[] DecorationObjects;
	}
}
