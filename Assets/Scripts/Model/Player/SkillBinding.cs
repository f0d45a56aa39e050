/*
 * Serializable per-skill data: name and icon keys, description, and cost and effect values per
 * point index.
 */
using System;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;

namespace Assets.Scripts.Model.Player
{
	[Serializable]
	public class SkillBinding
	{
		public GameModel.SkillType Type;
		public string NameKey;
		public string IconKey;
		public SkillDescriptionType DescriptionType;
		public string PerValueDescriptionKey;
		public int Max;
		public float BaseValue;
		public float[] PerPointValues;
		public float[] PerPointCost;

		public float GetCost(int points)
		{
			return points >= 0 && points < PerPointCost.Length ? PerPointCost[points] : 0;
		}

		/// <summary>
		/// Out-of-range points clamp to the first or last value, so PerPointValues needs at least
		/// one entry; GetCost returns 0 instead.
		/// </summary>
		public float GetEffect(int points)
		{
			return points >= 0 && points < PerPointValues.Length ? PerPointValues[points]
				: points < 0 ? (PerPointValues[0])
				: PerPointValues[PerPointValues.Length-1];
		}
	}
}
