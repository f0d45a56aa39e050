/*
 * Reports the effective Id of one of its roads, chosen at random.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class RandomRoadList : PathNode
	{
		public RoadModel[] Roads;

		public override int GetEffectiveId()
		{
			return Roads[Random.Range(0, Roads.Length)].GetEffectiveId();
		}
	}
}
