/*
 * Abstract path piece with an id and links, hidden from the inspector, to neighbouring pool
 * objects in four directions.
 */
using UnityEngine;


namespace Assets.Scripts.Model.Level
{
	public abstract class PathNode : MonoBehaviour
	{
		public int Id;

		[HideInInspector]
		public PoolObject LeftTree;
		[HideInInspector]
		public PoolObject RightTree;
		[HideInInspector]
		public PoolObject ForwardTree;
		[HideInInspector]
		public PoolObject BackTree;

		public abstract int GetEffectiveId();
	}
}
