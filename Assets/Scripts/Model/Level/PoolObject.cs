/*
 * Wraps one instantiated prefab so it can live in a PoolArrayStack and be reused as a road,
 * crossroads, coin, power-up or other level piece. The constructor caches the components it finds,
 * links coin and power-up components back to this wrapper, and leaves the object marked as pooled.
 * Activate places the object, hands it to MainModel, and resets road, crossroads, coin-generator
 * and audio state. ReturnToPool undoes this once per activation and cuts the path-tree links to
 * neighbouring nodes. EnableRendering toggles the renderers on the object and, for roads, on its
 * child pool objects.
 */
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Player;
using Assets.Scripts.Runtime;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Model.Level
{
	public class PoolObject
	{
		public readonly PoolArrayStack<PoolObject> Pool;
		public readonly GameObject GameObject;
		public readonly Transform Transform;
		public readonly PathNode PathNode;
		public readonly RoadModel RoadModel;
		public readonly CrossroadsModel CrossroadsModel;
		public readonly CoinModel CoinModel;
		public readonly PowerUpModel PowerUpModel;
		public readonly AudioSource AudioSource;
		public readonly Renderer[] Renderers;
		public float StrategyPathLength;
		public readonly CoinGeneratorState CoinGeneratorState;
		public bool ReturningToPool;
		public float PoolTime;
		/// <summary>
		/// Fixed at construction so the hash never changes, while Equals compares references only.
		/// </summary>
		private readonly int cachedHashCode;

		public PoolObject(GameObject gameObject, PoolArrayStack<PoolObject> pool)
		{
			Pool = pool;
			GameObject = gameObject;
			Transform = gameObject.transform;
			// Each new instance starts at a random spot with integer coordinates: x from -10 to 9,
			// y from 0 to 4, z from 10 to 19.
			Transform.position = new Vector3(Random.Range(-10, 10), Random.Range(0, 5), Random.Range(10, 20));
			PathNode = gameObject.GetComponent<PathNode>();
			RoadModel = gameObject.GetComponent<RoadModel>();
			CrossroadsModel = gameObject.GetComponent<CrossroadsModel>();
			// Throws for an unbaked crossroads, so such a prefab fails as soon as an instance of
			// it is wrapped.
			if (CrossroadsModel && !CrossroadsModel.Baked)
			{
				throw new System.Exception("cross roads model is not baked: " + gameObject.name);
			}
			if (RoadModel || CrossroadsModel)
			{
				CoinGeneratorState = new CoinGeneratorState();
			}
			CoinModel = gameObject.GetComponent<CoinModel>();
			if (CoinModel)
			{
				CoinModel.PoolObject = this;
			}
			PowerUpModel = gameObject.GetComponent<PowerUpModel>();
			if (PowerUpModel)
			{
				PowerUpModel.PoolObject = this;
			}
			AudioSource = gameObject.GetComponentInChildren<AudioSource>();
			if (AudioSource)
			{
				// Sound stays off while the object is pooled; Activate turns it on only if the
				// player's sound setting is on.
				AudioSource.enabled = false;
			}
			Renderers = gameObject.GetComponentsInChildren<Renderer>();
			GameObject.hideFlags = HideFlags.HideInHierarchy;
			cachedHashCode = GameObject.GetHashCode();
			IsInPool = true;
		}

		public PoolObject(GameObject gameObject, PoolArrayStack<PoolObject> pool, Transform parent)
			: this(gameObject, pool)
		{
			Transform.parent = parent;
		}

		public bool IsInPool { get; private set; }

		public void Activate(Vector3 position, Vector3 eulerAngles, Transform parent)
		{
			ReturningToPool = false;
			IsInPool = false;
			Transform.parent = parent;
			Transform.position = position;
			Transform.eulerAngles = eulerAngles;
			MainModel.Activate(this);
			ActivateRoad(eulerAngles);
			ActivateCrossroads(eulerAngles);
			StrategyPathLength = 0;
			if (CoinGeneratorState != null)
			{
				CoinGeneratorState.Reset();
			}
			if (AudioSource)
			{
				AudioSource.enabled = SerializationHelper.PlayerModel.SoundOn;
			}
		}

		private void ActivateCrossroads(Vector3 eulerAngles)
		{
			if (!CrossroadsModel)
			{
				return;
			}
			// Exit angles become world yaws: a piece placed at yaw 90 with LeftExitAngle -90 gets
			// WorldLeftExitAngle 0.
			CrossroadsModel.WorldLeftExitAngle = eulerAngles.y + CrossroadsModel.LeftExitAngle;
			CrossroadsModel.WorldRightExitAngle = eulerAngles.y + CrossroadsModel.RightExitAngle;
		}

		private void ActivateRoad(Vector3 eulerAngles)
		{
			if (!RoadModel)
			{
				return;
			}
			if (RoadModel.Children.Count != 0)
			{
				Debug.LogError("Activating a pool object, which has children: " + GameObject.name);
			}
			RoadModel.WorldExitAngle = eulerAngles.y + RoadModel.ExitAngle;
			if (RoadModel.Door)
			{
				RoadModel.Door.Activate();
			}
			RoadModel.HasLight = false;
			RoadModel.CallGarbageCollector = false;
		}

		public void ReturnToPool(bool instant)
		{
			// An object that is already pooled, including one never activated, is skipped, so
			// MainModel.Deactivate runs once per activation.
			if (IsInPool)
			{
				return;
			}
			IsInPool = true;
			MainModel.Deactivate(this, instant);
			if (PathNode)
			{
				// For each child tree, the child's back link to this node is cleared and this
				// node's reference to the child is dropped.
				UnlinkBackTree(ref PathNode.LeftTree);
				UnlinkBackTree(ref PathNode.RightTree);
				UnlinkBackTree(ref PathNode.ForwardTree);
				PathNode.BackTree = null;
			}
			if (RoadModel)
			{
				if (RoadModel.Children.Count != 0)
				{
					Debug.LogError("Deactivating a pool object, which has children: " + GameObject.name);
				}
				RoadModel.HasLight = false;
			}
			if (CoinModel)
			{
				CoinModel.ParentRoad = null;
			}
			StrategyPathLength = 0;
			if (CoinGeneratorState != null)
			{
				CoinGeneratorState.Reset();
			}
		}

		public void EnableRendering(bool enable)
		{
			for (int i = 0; i < Renderers.Length; i++)
			{
				Renderers[i].enabled = enable;
			}
			if (!RoadModel)
			{
				return;
			}
			// A road's children are pool objects too, so nested pieces follow the road's
			// visibility.
			foreach (PoolObject poolObject in RoadModel.Children)
			{
				poolObject.EnableRendering(enable);
			}
		}

		private static void UnlinkBackTree(ref PoolObject obj)
		{
			if (obj != null && obj.PathNode)
			{
				obj.PathNode.BackTree = null;
			}
			obj = null;
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(obj, this);
		}

		public override int GetHashCode()
		{
			return cachedHashCode;
		}
	}
}
