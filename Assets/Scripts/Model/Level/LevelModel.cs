/*
 * Keeps track of the objects that make up a generated path and chooses which strategy builds the
 * next stretch of it. The constructor activates the start strategy and files every other strategy
 * under each difficulty flag it carries. InitializePath resets everything and starts with the
 * start strategy. ContinuePath first lets the current strategy go on, and otherwise picks the
 * tutorial strategy, then the first strategy, then a weighted random one. ReturnToPool only arms a
 * timer on an object: Move shifts all objects each frame, counts those timers down and recycles
 * expired objects, or queues them while recycling is paused.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Runtime;

namespace Assets.Scripts.Model.Level
{
	public class LevelModel
	{
		public Vector3 Destination;
		public PoolObject Road;
		public PathDifficulty Difficulty;

		/// <summary>
		/// AllObjects holds the objects Move shifts and counts down, while DetachedObjects is only
		/// emptied by ClearPath.
		/// </summary>
		public readonly Dictionary<string, PoolSetup> Environment;
		public readonly HashSet<PoolObject> AllObjects = new HashSet<PoolObject>();
		public readonly HashSet<PoolObject> DetachedObjects = new HashSet<PoolObject>();

		private readonly StrategySetup startStrategy;
		public readonly CoinGenerator CoinGenerator;
		public readonly PoolArrayStack<PoolObject>[] LightPool;
		private StrategySetup strategy;
		private readonly MonoBehaviour coroutineExecutor;
		private bool recyclePaused;
		/// <summary>
		/// A strategy appears here Weight times, so a uniform random index gives a weighted pick;
		/// for example, weights 3 and 1 make a list of four entries in which the first strategy
		/// wins three times in four.
		/// </summary>
		private readonly Dictionary<PathDifficulty, List<StrategySetup>> mapStrategies = new Dictionary<PathDifficulty, List<StrategySetup>>();
		private readonly List<PoolObject> recyclePauseQueue = new List<PoolObject>();
		/// <summary>
		/// Collects objects recycled inside Move's loop over AllObjects, because a HashSet cannot
		/// be changed while it is being enumerated; Move removes them after the loop.
		/// </summary>
		private readonly ArrayStack<PoolObject> removeObjects = new ArrayStack<PoolObject>(64);

		private GameModel.PlayerModel playerModel;
		private GameModel.GameData gameData;
		private StrategySetup firstStrategy;
		private bool firstStrategyApplied;
		private StrategySetup tutorialStrategy;
		private bool tutorialStrategyApplied;

		public LevelModel(LevelController controller, Dictionary<string, PoolSetup> environment)
		{
			coroutineExecutor = controller;
			// Creates one pool stack for each prefab in controller.WallLight.
			LightPool = new PoolArrayStack<PoolObject>[controller.WallLight.Length];
			PoolSetup.StartInit(PoolSetup.CreatePools(LightPool, controller.transform, null, controller.WallLight, 64));
			Environment = environment;
			startStrategy = controller.StartStrategy;
			CoinGenerator = controller.CoinGenerator;
			startStrategy.Activate(this);

			foreach (StrategySetup s in controller.Strategies)
			{
				PathDifficulty difficulty = s.Difficulty;
				// Difficulty is a flag set, so a strategy marked Easy and Normal goes into both
				// lists, and Activate runs once for each list it joins.
				if ((difficulty & PathDifficulty.Easy) != 0)
				{
					AddStrategy(PathDifficulty.Easy, s);
				}
				if ((difficulty & PathDifficulty.Normal) != 0)
				{
					AddStrategy(PathDifficulty.Normal, s);
				}
				if ((difficulty & PathDifficulty.Hard) != 0)
				{
					AddStrategy(PathDifficulty.Hard, s);
				}
			}
		}

		private void AddStrategy(PathDifficulty pathDifficulty, StrategySetup s)
		{
			s.Activate(this);
			// Only the first tutorial strategy is kept, and a different one is logged as a
			// duplicate. Tutorial strategies return before entering the random lists, so they are
			// only reached through tutorialStrategy.
			if (s.IsTutorial && tutorialStrategy == null)
			{
				tutorialStrategy = s;
			}
			else if (s.IsTutorial && s != tutorialStrategy)
			{
				Debug.LogError("Duplicate tutorial strategy: " + s.Name);
			}
			if (s.IsTutorial)
			{
				return;
			}

			List<StrategySetup> strategyList;
			if (!mapStrategies.TryGetValue(pathDifficulty, out strategyList))
			{
				mapStrategies.Add(pathDifficulty, strategyList = new List<StrategySetup>());
			}
			// ContinuePath needs a non-empty list for every difficulty it reaches, so some enabled
			// strategy must have a positive Weight for each one.
			for (int i = 0; i < s.Weight; i++)
			{
				strategyList.Add(s);
			}

			if (s.IsFirst && firstStrategy == null)
			{
				firstStrategy = s;
			}
			else if (s.IsFirst && s != firstStrategy)
			{
				Debug.LogError("Duplicate first strategy: " + firstStrategy.Name);
			}
		}

		public void ClearPath()
		{
			StopRecycle();

			ClearObjects(AllObjects);
			ClearObjects(DetachedObjects);

			Destination = Vector3.zero;
			Road = null;
			strategy = null;
			gameData = null;
		}

		public void StopRecycle()
		{
			// This stops every coroutine on the controller, not only the ones started by this
			// model.
			coroutineExecutor.StopAllCoroutines();
			recyclePaused = false;
			recyclePauseQueue.Clear();
		}

		public void PauseRecycle()
		{
			recyclePaused = true;
		}

		public void ResumeRecycle()
		{
			recyclePaused = false;
			// Queued objects are armed again with a one-second delay and go back through Move
			// instead of being recycled at once.
			foreach (PoolObject poolObject in recyclePauseQueue)
			{
				ReturnToPool(poolObject, 1f);
			}
			recyclePauseQueue.Clear();
		}

		private static void ClearObjects(HashSet<PoolObject> poolObjects)
		{
			foreach (PoolObject child in poolObjects)
			{
				if (child == null || child.IsInPool) continue;
				if (child.RoadModel)
				{
					// Road children go back to their pools first, and the list is cleared so a
					// later recycle does not return them a second time.
					foreach (PoolObject poolChild in child.RoadModel.Children)
					{
						poolChild.ReturnToPool(false);
					}
					child.RoadModel.Children.Clear();
				}
				child.ReturnToPool(false);
			}
			poolObjects.Clear();
		}

		public void InitializePath()
		{
			firstStrategyApplied = false;
			// When no tutorial is incomplete, the flag starts as true and the tutorial strategy is
			// skipped.
			tutorialStrategyApplied = !SerializationHelper.PlayerModel.HasIncompletedTutorials(startStrategy.PathType);

			Difficulty = PathDifficulty.Easy;
			ClearPath();
			Destination = Vector3.zero;
			Road = null;
			playerModel = SerializationHelper.PlayerModel;
			// gameData is read again here because ClearPath just set it to null.
			gameData = playerModel.Game;

			gameData.Distance = 0;
			strategy = startStrategy;
			strategy.StartPath(null);
		}

		public void ContinuePath()
		{
			if (strategy.ContinuePath()) return;

			// For example, a distance of 1500 gives Normal, exactly 2000 still gives Normal, and
			// 2000.5 gives Hard.
			Difficulty = gameData.Distance > 2000 ? PathDifficulty.Hard : gameData.Distance > 1000 ? PathDifficulty.Normal : PathDifficulty.Easy;
			StrategySetup prevStrategy = strategy;
			if (!tutorialStrategyApplied)
			{
				strategy = tutorialStrategy;
				tutorialStrategyApplied = true;
			}
			else if (!firstStrategyApplied && firstStrategy != null && firstStrategy.Enabled)
			{
				strategy = firstStrategy;
				firstStrategyApplied = true;
			}
			else
			{
				List<StrategySetup> strategyList = mapStrategies[Difficulty];
				strategy = strategyList[Random.Range(0, strategyList.Count)];
				// A disabled pick is always drawn again, so the list needs at least one enabled
				// strategy. A repeat of the previous strategy is drawn again up to five times and
				// is then accepted.
				for (int i = 0; !strategy.Enabled || (i < 5 && strategy == prevStrategy); i++)
				{
					strategy = strategyList[Random.Range(0, strategyList.Count)];
				}
			}
			// Progress is saved once play leaves a tutorial strategy.
			if (prevStrategy.IsTutorial)
			{
				SerializationHelper.SaveGame();
			}
			strategy.StartPath(prevStrategy);
		}

		/// <summary>
		/// This runs inside Move's loop, so objects are pushed onto removeObjects rather than taken
		/// out of AllObjects here.
		/// </summary>
		private void ReturnToPoolMethod(PoolObject poolObject)
		{
			if (poolObject.IsInPool) return;
			if (recyclePaused)
			{
				recyclePauseQueue.Add(poolObject);
				return;
			}
			if (poolObject.RoadModel)
			{
				foreach (PoolObject child in poolObject.RoadModel.Children)
				{
					if (child.IsInPool) continue;
					removeObjects.Push(child);
					child.ReturnToPool(false);
				}
				poolObject.RoadModel.Children.Clear();
			}
			removeObjects.Push(poolObject);
			poolObject.ReturnToPool(false);
		}

		// ReSharper disable once UnusedMember.Local
		private IEnumerator ReturnToPoolCoro(PoolObject poolObject, float time)
		{
			yield return new WaitForSeconds(time);
			if (poolObject.IsInPool) yield break;
			if (recyclePaused)
			{
				recyclePauseQueue.Add(poolObject);
				yield break;
			}
			if (poolObject.RoadModel)
			{
				foreach (PoolObject child in poolObject.RoadModel.Children)
				{
					if (child.IsInPool) continue;
					AllObjects.Remove(child);
					child.ReturnToPool(false);
				}
				poolObject.RoadModel.Children.Clear();
			}
			AllObjects.Remove(poolObject);
			poolObject.ReturnToPool(false);
		}

		/// <summary>
		/// This only marks the object. Move recycles it once PoolTime reaches zero or less, and
		/// only if the object is in AllObjects. For example, with a time of 0.5 and a deltaTime of
		/// 0.2, the third Move leaves -0.1 and recycles it.
		/// </summary>
		public void ReturnToPool(PoolObject poolObject, float time)
		{
			if (poolObject == null) return;
			poolObject.ReturningToPool = true;
			poolObject.PoolTime = time;
		}

		/// <summary>
		/// Moves every tracked object and the destination by the same offset.
		/// </summary>
		public void Move(Vector3 delta, float deltaTime)
		{
			foreach (PoolObject po in AllObjects)
			{
				po.Transform.position += delta;
				if (!po.ReturningToPool) continue;
				po.PoolTime -= deltaTime;
				if (po.PoolTime > 0) continue;
				ReturnToPoolMethod(po);
			}
			while (removeObjects.Count > 0)
			{
				AllObjects.Remove(removeObjects.Pop());
			}
			Destination += delta;
		}

		public void SetDestination(int splineIndex)
		{
			// Converts a local spline position on the current road into world space.
			Destination = Road.Transform.TransformPoint(Road.RoadModel.FineSplinePositions[splineIndex]);
		}

		public bool ProcessTurnMotion(UserMotionType motionType, float distance, bool onlyCheck)
		{
			if (Road.CrossroadsModel)
			{
				return Road.CrossroadsModel.ProcessTurnMotion(motionType, onlyCheck);
			}
			// If the current road is not a crossroads, this follows ForwardTree links through
			// roads to the next crossroads. A turn counts only if that crossroads' MaxPoint lies
			// within the given distance of the world origin, with a 2-unit allowance when only
			// checking.
			PoolObject tree = Road.RoadModel.ForwardTree;
			while (tree != null && !tree.CrossroadsModel && tree.RoadModel)
			{
				tree = tree.RoadModel.ForwardTree;
			}
			if (tree == null || !tree.CrossroadsModel)
				return false;
			if (tree.Transform.TransformPoint(tree.CrossroadsModel.MaxPoint).magnitude > distance + (onlyCheck ? 2 : 0))
				return false;
			return tree.CrossroadsModel.ProcessTurnMotion(motionType, onlyCheck);
		}

		public void AddDistance(float delta)
		{
			// Distance does not grow while a tutorial is running.
			if (strategy != null && strategy.IsInsideTutorial()) return;

			gameData.Distance += delta;
			playerModel.LifetimeDistance += delta;
			// The best-score banner appears once per run, when distance reaches the best score
			// plus 10 and is at least 100; with a best of 250 it shows at 260, not at 259.
			if (gameData.PersonalBestScoreReached || gameData.Distance < gameData.PersonalBestScore + 10 || gameData.Distance < 100)
			{
				return;
			}
			gameData.PersonalBestScoreReached = true;
			MainModel.Instance.PlayerController.GameMenuBinding.ShowBestScore(true);
		}

		public bool IsInsideTutorial()
		{
			return strategy.IsInsideTutorial();
		}

		public void OnSwitchToRoad()
		{
			if (strategy != null) strategy.OnSwitchToRoad();
		}
	}
}
