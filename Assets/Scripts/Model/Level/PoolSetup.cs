/*
 * Builds the object pools for a level from an EnvironmentSetup: one pool per road, crossroads,
 * trap, floor-decoration and wall-decoration prefab, plus one pool per proxy keyed by its Target.
 * Each group is filled by its own coroutine started through StartInit, which raises the static
 * LoadBarriers count. Each coroutine lowers the count once when it finishes, so a count of zero
 * means every started fill is done. Road, crossroads and trap pools are also registered in
 * IdToPool under their PathNode Id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class PoolSetup
	{
		/// <summary>
		/// Number of instances created up front for each prefab in a category; each proxy pool gets
		/// one instance.
		/// </summary>
		private const int poolRoads = 8;
		private const int poolCross = 2;
		private const int poolTraps = 16;
		private const int poolDecorFloor = 12;
		private const int poolDecorWall = 32;

		public readonly Dictionary<string, PoolArrayStack<PoolObject>> ProxyPools;
		public readonly PoolArrayStack<PoolObject>[] RoadDecorationPool;
		public readonly PoolArrayStack<PoolObject>[] WallDecorationPool;
		public readonly int[] LightIndexes;
		public readonly Color[] LightColors;
		public readonly Dictionary<int, PoolArrayStack<PoolObject>> IdToPool = new Dictionary<int, PoolArrayStack<PoolObject>>();

		public PoolSetup(Transform parent, EnvironmentSetup e)
		{
			// StartCoroutine runs each coroutine up to its first yield right away, so the first
			// prefab of each group is instantiated inside this constructor.
			StartInit(CreatePools(new PoolArrayStack<PoolObject>[e.Roads.Length], parent, IdToPool, e.Roads, poolRoads));
			StartInit(CreatePools(new PoolArrayStack<PoolObject>[e.CrossRoads.Length], parent, IdToPool, e.CrossRoads, poolCross));
			StartInit(CreatePools(new PoolArrayStack<PoolObject>[e.Traps.Length], parent, IdToPool, e.Traps, poolTraps));
			// Must exist before CreateProxies starts, because that coroutine adds to it before its
			// first yield.
			ProxyPools = new Dictionary<string, PoolArrayStack<PoolObject>>();
			StartInit(CreateProxies(e));
			LightIndexes = e.WallLightIndexes;
			LightColors = e.LightColors;
			RoadDecorationPool = new PoolArrayStack<PoolObject>[e.RoadDecorations.Length];
			StartInit(CreatePools(RoadDecorationPool, parent, null, e.RoadDecorations, poolDecorFloor));
			WallDecorationPool = new PoolArrayStack<PoolObject>[e.WallDecorations.Length];
			StartInit(CreatePools(WallDecorationPool, parent, null, e.WallDecorations, poolDecorWall));
		}

		public static int LoadBarriers { get; private set; }

		public static void StartInit(IEnumerator coro)
		{
			LoadBarriers++;
			MainModel.Instance.StartCoroutine(coro);
		}

		public static IEnumerator CreatePools(PoolArrayStack<PoolObject>[] pools, Transform parent, Dictionary<int, PoolArrayStack<PoolObject>> mapIdPool, GameObject[] prefabs, int initialSize)
		{
			parent = null; //for debug
			for (int j = 0; j < prefabs.Length; j++)
			{
				GameObject prefabObject = prefabs[j];
				var pool = pools[j] = new PoolArrayStack<PoolObject>(MakeCreateFunc(prefabObject, parent), "Prefab " + prefabObject.name);
				var pathNode = prefabObject.GetComponent<PathNode>();
				// Decoration pools pass null and are not registered. Id 0 throws, and so does an
				// Id already registered by any group, because all three groups share IdToPool.
				if (pathNode && mapIdPool != null)
				{
					if (pathNode.Id == 0)
					{
						throw new System.Exception("path node Id can't be 0: " + prefabObject.name);
					}
					if (mapIdPool.ContainsKey(pathNode.Id))
					{
						throw new System.Exception("the Id of " + prefabObject.name + " is already used by " + mapIdPool[pathNode.Id].Peek().GameObject.name);
					}
					mapIdPool.Add(pathNode.Id, pool);
				}
				for (int i = 0; i < initialSize; i++)
				{
					pool.CreateAndPush();
				}
				// Yields between prefabs, which spreads instantiation over several frames; the new
				// instances stay active until after this wait and are then deactivated.
				yield return new WaitForSeconds(0.05f);
				for (int i = 0; i < pool.Count; i++)
				{
					pool.DebugGet(i).GameObject.SetActive(false);
				}
			}
			LoadBarriers--;
		}

		private static CreatePoolObjectDelegate<PoolObject> MakeCreateFunc(GameObject prefabObject, Transform parent)
		{
			return delegate(PoolArrayStack<PoolObject> pool)
			{
				return new PoolObject((GameObject) UnityEngine.Object.Instantiate(prefabObject), pool, parent);
			};
		}

		private IEnumerator CreateProxies(EnvironmentSetup e)
		{
			foreach (EnvironmentProxy proxy in e.Proxies)
			{
				var proxyObject = proxy.Proxy;
				CreatePoolObjectDelegate<PoolObject> Create = delegate(PoolArrayStack<PoolObject> pool)
				{
					return new PoolObject((GameObject) UnityEngine.Object.Instantiate(proxyObject.gameObject), pool, null);
				};
				var stack = new PoolArrayStack<PoolObject>(Create, "Proxy " + proxyObject.name);
				// Each proxy pool starts with one instance; a repeated Target makes Dictionary.Add
				// throw.
				stack.CreateAndPush();
				ProxyPools.Add(proxy.Target, stack);
				yield return new WaitForSeconds(0.05f);
				for (int i = 0; i < stack.Count; i++)
				{
					stack.DebugGet(i).GameObject.SetActive(false);
				}
			}
			LoadBarriers--;
		}
	}
}
