/*
 * Serializable pairing of an integer position with a block GameObject.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	[System.Serializable]
	public class Modificator
	{
		public int Position;
		public GameObject Block;
	}
}
