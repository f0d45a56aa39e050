/*
 * Reports the effective Id of one of its traps, chosen at random.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class RandomTrapList : PathNode
	{
		public RoadModel[] Traps;

		public override int GetEffectiveId()
		{
			return Traps[Random.Range(0, Traps.Length)].GetEffectiveId();
		}
	}
}
