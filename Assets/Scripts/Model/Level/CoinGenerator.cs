/*
 * Places coins and power-ups along newly created road pieces so that runs of coins carry on from
 * one piece to the next. SetupPools builds object pools per prefab, and Initialize reads the
 * player's movement figures and skill levels; both must run before OnPathCreated, which is called
 * for each new piece. Each road piece's CoinGeneratorState is first copied from the piece behind
 * it. It is then advanced one spline segment at a time, counting down the distances to the next
 * coin or power-up and placing them only where nearby traps leave room. CreateCoin picks single,
 * double or triple coins using the distance thresholds that UpdateSkills sets.
 */
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Model.Player;
using Assets.Scripts.Helper;
using GameModel;

namespace Assets.Scripts.Model.Level
{
	[Serializable]
	public class CoinGenerator
	{
		/// <summary>
		/// Number of instances created for each coin prefab pool; the power-up pools get 4 each in
		/// SetupPools.
		/// </summary>
		private const int poolSingleCoins = 150;
		private const int poolDoubleCoins = 75;
		private const int poolTripleCoins = 50;

		/// <summary>
		/// Range of the gap, in world units along the spline, left after a run of coins ends; the
		/// drawn value is rounded to a whole number.
		/// </summary>
		public float EmptyDistanceMin;
		public float EmptyDistanceMax;
		/// <summary>
		/// Coins per run, with CountMax inclusive, because the integer Random.Range excludes its
		/// upper bound and OnRoad passes CountMax + 1.
		/// </summary>
		public int CountMin;
		public int CountMax;
		/// <summary>
		/// Coin height away from slide traps (CoinY) and right at one (CoinSlideY); CreateCoin
		/// blends between the two.
		/// </summary>
		public float CoinY;
		public float CoinSlideY;
		/// <summary>
		/// Sideways spacing per lane: a coin is shifted by currentLane times this value along the
		/// segment's horizontal normal.
		/// </summary>
		public float CoinLaneOffset;

		public GameObject[] PowerUps;
		public float PowerUpY;
		/// <summary>
		/// Base range of the gap between power-ups, before the PowerUpSpawn skill scales it into
		/// powerUpDistanceMin and powerUpDistanceMax.
		/// </summary>
		public float PowerUpDistanceMin;
		public float PowerUpDistanceMax;

		public GameObject[] SingleCoins;
		public GameObject[] DoubleCoins;
		public GameObject[] TripleCoins;

		private float powerUpDistanceMin;
		private float powerUpDistanceMax;
		/// <summary>
		/// Lane shared by all pieces, so a run stays in one lane unless OnRoad draws a new one.
		/// </summary>
		private int currentLane;
		private float jumpDistance;
		private float jumpHeight;
		private float jumpReactivity;
		private float slideDistance;

		/// <summary>
		/// One pool per prefab, in the same order as the matching public prefab array.
		/// </summary>
		private PoolArrayStack<PoolObject>[] powerUpPool;
		private PoolArrayStack<PoolObject>[] singleCoinPool;
		private PoolArrayStack<PoolObject>[] doubleCoinPool;
		private PoolArrayStack<PoolObject>[] tripleCoinPool;

		private GameData gameData;
		/// <summary>
		/// Thresholds on gameData.Distance after which double and triple coins appear; null turns
		/// that coin size off.
		/// </summary>
		private float? doubleCoinDistance;
		private float? tripleCoinDistance;

		/// <summary>
		/// Must run before the first OnRoad, which picks these pools at random and pops coins from
		/// them.
		/// </summary>
		public void SetupPools(Transform parent)
		{
			powerUpPool = new PoolArrayStack<PoolObject>[PowerUps.Length];
			PoolSetup.StartInit(PoolSetup.CreatePools(powerUpPool, parent, null, PowerUps, 4));

			singleCoinPool = new PoolArrayStack<PoolObject>[SingleCoins.Length];
			PoolSetup.StartInit(PoolSetup.CreatePools(singleCoinPool, parent, null, SingleCoins, poolSingleCoins));

			doubleCoinPool = new PoolArrayStack<PoolObject>[DoubleCoins.Length];
			PoolSetup.StartInit(PoolSetup.CreatePools(doubleCoinPool, parent, null, DoubleCoins, poolDoubleCoins));

			tripleCoinPool = new PoolArrayStack<PoolObject>[TripleCoins.Length];
			PoolSetup.StartInit(PoolSetup.CreatePools(tripleCoinPool, parent, null, TripleCoins, poolTripleCoins));
		}

		/// <summary>
		/// Caches the player's jump and slide figures, which are used for spacing and coin heights,
		/// and applies the power-up skill; the coin-size thresholds stay null until UpdateSkills
		/// runs.
		/// </summary>
		public void Initialize(PlayerController player)
		{
			jumpDistance = player.JumpDistance;
			jumpHeight = player.JumpHeight;
			jumpReactivity = player.JumpReactivity;
			slideDistance = player.SlideDistance;
			gameData = SerializationHelper.PlayerModel.Game;
			UpdatePowerUpDistance(player.MapSkills);
		}

		/// <summary>
		/// Level 0 clears both thresholds. Levels 1 and 2 set only the double threshold, from
		/// PerPointValues[level - 1]. From level 3 on, the double threshold stays at
		/// PerPointValues[1] and the triple threshold uses PerPointValues[level - 1], so level 3
		/// uses index 2.
		/// </summary>
		public void UpdateSkills(Dictionary<SkillType, SkillBinding> mapSkills)
		{
            int doubleLevel = SerializationHelper.PlayerModel.GetSkill(SkillType.CoinTypeDistance);
			if (doubleLevel <= 0)
			{
				doubleCoinDistance = null;
				tripleCoinDistance = null;
			}
			else if (doubleLevel <= 2)
			{
				doubleCoinDistance = mapSkills[SkillType.CoinTypeDistance].PerPointValues[doubleLevel - 1];
				tripleCoinDistance = null;
			}
			else
			{
				doubleCoinDistance = mapSkills[SkillType.CoinTypeDistance].PerPointValues[1];
				tripleCoinDistance = mapSkills[SkillType.CoinTypeDistance].PerPointValues[doubleLevel - 1];
			}

			Debug.Log("doubleCoinDistance: " + (doubleCoinDistance.HasValue ? doubleCoinDistance.Value : -1f) + " @" + doubleLevel);
			Debug.Log("tripleCoinDistance: " + (tripleCoinDistance.HasValue ? tripleCoinDistance.Value : -1f) + " @" + doubleLevel);
			UpdatePowerUpDistance(mapSkills);
		}

		/// <summary>
		/// Shrinks the power-up gap by the skill's fraction: with a value of 0.2 and
		/// PowerUpDistanceMin of 100, the minimum becomes 100 * (1 - 0.2) = 80. Level 0 keeps the
		/// base range.
		/// </summary>
		private void UpdatePowerUpDistance(Dictionary<SkillType, SkillBinding> mapSkills)
		{
			var perkLevel = SerializationHelper.PlayerModel.GetSkill(SkillType.PowerUpSpawn);
			var mul = 1f - (perkLevel > 0 ? mapSkills[SkillType.PowerUpSpawn].PerPointValues[perkLevel - 1] : 0f);
			powerUpDistanceMin = PowerUpDistanceMin * mul;
			Debug.Log("powerUpDistanceMin: " + powerUpDistanceMin + " @" + perkLevel);
			powerUpDistanceMax = PowerUpDistanceMax * mul;
			Debug.Log("powerUpDistanceMax: " + powerUpDistanceMax + " @" + perkLevel);
		}

		/// <summary>
		/// Crossroads get no coins; they only carry over the state from behind, so a road that
		/// copies from this crossroads continues the same run.
		/// </summary>
		private void OnCrossroads(PoolObject poolObject, PoolSetup environment, LevelModel levelModel)
		{
			// copy back tree state after branch
			if (poolObject.CrossroadsModel.BackTree != null)
				poolObject.CoinGeneratorState.Copy(poolObject.CrossroadsModel.BackTree.CoinGeneratorState);
		}

		/// <summary>
		/// Trap and crossroads points are looked up once per piece by walking the linked pieces,
		/// then reused for every spline segment.
		/// </summary>
		private void OnRoad(PoolObject poolObject, PoolSetup environment, LevelModel levelModel)
		{
			RoadModel roadModel = poolObject.RoadModel;
			Vector3? forwardJumpPoint = ForwardTrapPoint(poolObject, TrapActionType.Jump);
			Vector3? backJumpPoint = BackTrapPoint(poolObject, TrapActionType.Jump);
			Vector3? forwardSlidePoint = ForwardTrapPoint(poolObject, TrapActionType.Slide);
			Vector3? backSlidePoint = BackTrapPoint(poolObject, TrapActionType.Slide);
			Vector3? forwardTiltPoint = ForwardTrapPoint(poolObject, TrapActionType.Tilt);
			Vector3? backTiltPoint = BackTrapPoint(poolObject, TrapActionType.Tilt);
			Vector3? forwardTapPoint = ForwardTrapPoint(poolObject, TrapActionType.Tap);
			Vector3? backTapPoint = BackTrapPoint(poolObject, TrapActionType.Tap);
			Vector3? backCrossroads = BackCrossroadsPoint(poolObject);

			bool isInsideTutorial = levelModel.IsInsideTutorial();
			CoinGeneratorState generatorState = poolObject.CoinGeneratorState;

			if (roadModel.BackTree != null) // copy back tree state
				generatorState.Copy(roadModel.BackTree.CoinGeneratorState);
			else
			{
				// With no piece behind, a fresh state starts with a 20-unit gap before the first
				// coin and a random power-up gap.
				generatorState.IsGenerating = false;
				generatorState.CoinCount = 0;
				generatorState.CoinDistance = 20;
				generatorState.PowerUpDistance = Mathf.RoundToInt(Random.Range(powerUpDistanceMin, powerUpDistanceMax));
			}

			// Tap and Tilt pieces get no coins or power-ups, yet their state was still set above,
			// so later pieces carry on from it.
			if (roadModel.TrapAction == TrapActionType.Tap || roadModel.TrapAction == TrapActionType.Tilt)
				return;

			// randomize lane
			if ((backJumpPoint == null && backSlidePoint == null) || roadModel.IsLaneAllowed(currentLane) == false)
				currentLane = roadModel.RandomLane(currentLane);

			Transform roadTransform = roadModel.transform;

			// iteration of line segments
			for (int i = 0; i < roadModel.SplinePositions.Length - 1; ++i)
			{
				// All distance checks use the segment midpoint, so a coin or power-up can land
				// only once per spline segment.
				Vector3 p1 = roadTransform.TransformPoint(roadModel.SplinePositions[i]);
				Vector3 p2 = roadTransform.TransformPoint(roadModel.SplinePositions[i + 1]);
				float length = Vector3.Distance(p1, p2);
				Vector3 mid = Vector3.Lerp(p1, p2, 0.5f);

				// compute tilt distance
				float tiltLength = 6.5f; // arbitrary big value
				// Each distance is capped at its default, so a trap further away than the cap
				// counts the same as no trap.
				if (forwardTiltPoint != null)
					tiltLength = Mathf.Min(tiltLength, Vector3.Distance(mid, forwardTiltPoint.Value));
				if (backTiltPoint != null)
					tiltLength = Mathf.Min(tiltLength, Vector3.Distance(mid, backTiltPoint.Value));

				// compute slide distance
				float slideLength = slideDistance * 3; // arbitrary big value
				if (forwardSlidePoint != null)
					slideLength = Mathf.Min(slideLength, Vector3.Distance(mid, forwardSlidePoint.Value));
				if (backSlidePoint != null)
					slideLength = Mathf.Min(slideLength, Vector3.Distance(mid, backSlidePoint.Value));

				// compute jump distance
				float jumpLength = jumpDistance * 3; // arbitrary big value
				if (forwardJumpPoint != null)
					jumpLength = Mathf.Min(jumpLength, Vector3.Distance(mid, forwardJumpPoint.Value));
				if (backJumpPoint != null)
					jumpLength = Mathf.Min(jumpLength, Vector3.Distance(mid, backJumpPoint.Value));

				// compute tap distance
				float forwardTapLength = 6.5f; // arbitrary big value
				if (forwardTapPoint != null)
					forwardTapLength = Mathf.Min(forwardTapLength, Vector3.Distance(mid, forwardTapPoint.Value));
				float backTapLength = 6.5f; // arbitrary big value
				if (backTapPoint != null)
					backTapLength = Mathf.Min(backTapLength, Vector3.Distance(mid, backTapPoint.Value));

				// compute crossroad distance
				float backCrossroadsLength = backCrossroads == null
					? 20f
					: Vector3.Distance(mid, backCrossroads.Value);

				// decrease and check power-up
				if (generatorState.PowerUpDistance > 0)
				{
					// Inside the tutorial this countdown is frozen, so a positive power-up gap
					// never runs out there.
					if (isInsideTutorial == false)
						generatorState.PowerUpDistance -= length;
				}
				else if (tiltLength > 4.5f &&
					slideLength > jumpDistance * 1.5f && (jumpLength > jumpDistance * 2f || jumpLength < jumpDistance / 2f) &&
					forwardTapLength > 2f && backTapLength >= 6f && // check for obstacles
					backCrossroadsLength >= 15f)
				{
					// Reached only when the gap is used up and the segment is clear: more than 4.5
					// from a tilt, more than 1.5 jumps from a slide, either beyond two jumps from
					// a jump trap or within half a jump of it, over 2 before a tap, at least 6
					// past one and at least 15 past a crossroads. A coin due within half a jump
					// postpones the power-up by one jump distance.
					if (generatorState.CoinDistance <= jumpDistance / 2)
					{
						generatorState.PowerUpDistance = jumpDistance;
					}
					else
					{
						CreatePowerUp(poolObject, levelModel, p1, p2, mid);
						generatorState.PowerUpDistance = Mathf.RoundToInt(Random.Range(powerUpDistanceMin, powerUpDistanceMax));
					}
				}

				// decrease and check coin
				if (generatorState.CoinDistance > 0)
				{
					// At most one coin per segment: a segment that uses up the gap still places
					// nothing, and the coin lands in the first segment that starts with the gap at
					// zero or below.
					generatorState.CoinDistance -= length;
					continue;
				}

				// next coin generation check
				if (tiltLength <= 6) // security zone near tilt
					continue;

				// lazy init pools and count
				if (generatorState.IsGenerating == false)
				{
					// Pools are drawn once per run, so every coin of each size in a run comes from
					// the same prefab.
					generatorState.SingleCoinPool = singleCoinPool[Random.Range(0, singleCoinPool.Length)];
					generatorState.DoubleCoinPool = doubleCoinPool[Random.Range(0, doubleCoinPool.Length)];
					generatorState.TripleCoinPool = tripleCoinPool[Random.Range(0, tripleCoinPool.Length)];
					generatorState.CoinCount = Random.Range(CountMin, CountMax + 1);
					generatorState.IsGenerating = true;
				}

				// create
				CreateCoin(poolObject, levelModel, generatorState, p1, p2, mid, jumpLength, slideLength);

				// after coin generation check
				if (generatorState.CoinCount <= 0)
				{
					// When the run is finished, the pools are released and a new gap is drawn;
					// IsGenerating false makes the next run draw new pools and a new count.
					generatorState.SingleCoinPool = null;
					generatorState.DoubleCoinPool = null;
					generatorState.TripleCoinPool = null;
					generatorState.CoinDistance = Mathf.RoundToInt(Random.Range(EmptyDistanceMin, EmptyDistanceMax));
					generatorState.IsGenerating = false;
				}
			}
		}

		/// <summary>
		/// currentCoin is the count before the decrement, so a run of 5 with both thresholds passed
		/// gives sizes 5%3+1=3, then 2, 1, 3, 2. minJumpDistance and minSlideDistance are the
		/// segment's distances to the nearest jump and slide traps.
		/// </summary>
		private void CreateCoin(PoolObject poolObject, LevelModel levelModel, CoinGeneratorState generatorState,
			Vector3 p1, Vector3 p2, Vector3 mid, float minJumpDistance, float minSlideDistance)
		{
			PoolObject coin;
			int currentCoin = generatorState.CoinCount--;

			if (doubleCoinDistance.HasValue && tripleCoinDistance.HasValue)
			{
				int countCoin = gameData.Distance >= tripleCoinDistance.Value
					? (currentCoin % 3) + 1
					: gameData.Distance >= doubleCoinDistance.Value
						? (currentCoin % 2) + 1
						: 1;

				coin = countCoin == 1 ? generatorState.SingleCoinPool.Pop()
					: countCoin == 2 ? generatorState.DoubleCoinPool.Pop() : generatorState.TripleCoinPool.Pop();
				coin.CoinModel.Activate(poolObject, countCoin);
			}
			else if (doubleCoinDistance.HasValue)
			{
				int countCoin = gameData.Distance >= doubleCoinDistance.Value
					? (currentCoin % 2) + 1 : 1;

				coin = countCoin == 1 ? generatorState.SingleCoinPool.Pop() : generatorState.DoubleCoinPool.Pop();
				coin.CoinModel.Activate(poolObject, countCoin);
			}
			else
			{
				coin = generatorState.SingleCoinPool.Pop();
				coin.CoinModel.Activate(poolObject, 1);
			}

			poolObject.RoadModel.Children.Add(coin);

			// Horizontal perpendicular to the segment, used for the lane shift.
			Vector3 normal = Vector3.Cross(p2 - p1, Vector3.down).normalized;
			// Jump arc: at a jump trap the angle is PI/2 and the lift is jumpHeight times
			// jumpReactivity, clamped to 1. At half a jump distance the angle reaches PI and the
			// lift is zero; Lerp clamps its fraction, so segments further away also get zero.
			float offsetY = jumpHeight * Mathf.Clamp01(jumpReactivity
				* Mathf.Sin(Mathf.Lerp(Mathf.PI / 2, Mathf.PI, minJumpDistance / (jumpDistance / 2))));
			// Blends from CoinSlideY at a slide trap to CoinY at half a slide distance or more.
			float offsetSlide = Mathf.Lerp(CoinSlideY, CoinY, minSlideDistance / (slideDistance / 2));

			coin.Activate(mid + normal * currentLane * CoinLaneOffset + new Vector3(0, offsetY + offsetSlide),
				Quaternion.LookRotation((p2 - p1).normalized).eulerAngles, poolObject.Transform);

			// Keeps a power-up from appearing within half a jump after any coin.
			generatorState.PowerUpDistance = Mathf.Max(generatorState.PowerUpDistance, jumpDistance / 2);
		}

		/// <summary>
		/// Picks a random power-up pool and places the item at the segment midpoint, raised by
		/// PowerUpY and facing along the segment, with no lane shift.
		/// </summary>
		private void CreatePowerUp(PoolObject poolObject, LevelModel levelModel, Vector3 p1, Vector3 p2, Vector3 mid)
		{
			PoolObject powerUp = powerUpPool[Random.Range(0, powerUpPool.Length)].Pop();

			poolObject.RoadModel.Children.Add(powerUp);
			powerUp.PowerUpModel.Activate(poolObject);
			powerUp.Activate(mid + new Vector3(0, PowerUpY), Quaternion.LookRotation((p2 - p1).normalized).eulerAngles, poolObject.Transform);
		}

		/// <summary>
		/// Walks forward from this piece, the piece itself included, through active road pieces and
		/// returns the world center of the first one whose trap matches. It returns null when the
		/// chain ends or reaches a pooled piece or a non-road.
		/// </summary>
		private static Vector3? ForwardTrapPoint(PoolObject poolObject, TrapActionType type)
		{
			if (!poolObject.RoadModel)
				return null;

			for (PoolObject cur = poolObject; cur != null && !cur.IsInPool && cur.RoadModel; cur = cur.RoadModel.ForwardTree)
			{
				if (cur.RoadModel.TrapAction == type)
					return cur.RoadModel.GetWorldCenter();
			}
			return null;
		}

		/// <summary>
		/// Same walk as ForwardTrapPoint, but backwards through BackTree.
		/// </summary>
		private static Vector3? BackTrapPoint(PoolObject poolObject, TrapActionType type)
		{
			if (!poolObject.RoadModel)
				return null;

			for (PoolObject cur = poolObject; cur != null && !cur.IsInPool && cur.RoadModel; cur = cur.RoadModel.BackTree)
			{
				if (cur.RoadModel.TrapAction == type)
					return cur.RoadModel.GetWorldCenter();
			}
			return null;
		}

		/// <summary>
		/// Walks back through active pieces and returns the world min point of the first one that
		/// is a crossroads.
		/// </summary>
		private static Vector3? BackCrossroadsPoint(PoolObject poolObject)
		{
			for (PoolObject cur = poolObject; cur != null && !cur.IsInPool; cur = cur.RoadModel.BackTree)
			{
				if (cur.CrossroadsModel)
					return cur.CrossroadsModel.GetWorldMinPoint();
			}
			return null;
		}

		/// <summary>
		/// Entry point for each newly created path piece.
		/// </summary>
		public void OnPathCreated(PoolObject poolObject, PoolSetup environment, LevelModel levelModel)
		{
			if (poolObject.CrossroadsModel)
				OnCrossroads(poolObject, environment, levelModel);
			else if (poolObject.RoadModel)
			{
				// Regenerates every road from this one forward, since each copies state from the
				// one behind it; the walk stops at the first piece that is not a road.
				for (PoolObject cur = poolObject; cur != null && cur.RoadModel; cur = cur.RoadModel.ForwardTree)
					OnRoad(cur, environment, levelModel);
			}
		}
	}
}
