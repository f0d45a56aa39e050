/*
 * Describes one road piece of a level path and works out its geometry when it loads. Awake builds
 * the lane list from the three coin flags and calls UpdateData. UpdateData sums the spline length,
 * samples a finer Catmull-Rom polyline that is cached per object name in a static map, and
 * measures signed entry and exit angles in the horizontal and vertical planes. The world-space
 * helpers then read those points through the object's transform. RandomLane and FreeLanesKey
 * answer lane questions from the same flags.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Helper;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Model.Level
{
	public class RoadModel : PathNode
	{
		public Vector3[] Positions;

		public GameObject[] Blocks;

		public Modificator[] Modificators;

		public Transform[] WallDecorations;

		public GameObject[] DirectPlacement;

		// block length
		public float BlockLength;

		// common road width
		public float BlockWidth;

		// common road height
		public float BlockHeight;

		// trap action for road
		public TrapActionType TrapAction;

		public Vector3 FirstPoint;

		public Vector3 LastPoint;

		public float EnterAngle;

		public float ExitAngle;

		public float RoadAngle;

		public float EnterAngleY;

		public float ExitAngleY;

		public bool LeftLaneCoins;

		public bool MiddleLaneCoins;

		public bool RightLaneCoins;

		public Color LightColor;

		[HideInInspector]
		public bool HasLight;

		public bool OwnLight;

		public bool NoWalls;

		public bool NoDecorations;

		/// <summary>
		/// A single shared empty set, since it is static.
		/// </summary>
		public static readonly HashSet<PoolObject> NoChildren = new HashSet<PoolObject>();

		/// <summary>
		/// Fine spline points keyed by GameObject name; roads with the same name reuse one computed
		/// array instance.
		/// </summary>
		private static readonly Dictionary<string, Vector3[]> MapFineSplinePositions = new Dictionary<string, Vector3[]>();

		[HideInInspector]
		public Vector3[] SplinePositions;

		public float SplineLength;

		[NonSerialized]
		[HideInInspector]
		public Vector3[] FineSplinePositions;

		[NonSerialized]
		[HideInInspector]
		public float WorldExitAngle;

		/// <summary>
		/// Lane offsets that allow coins, filled in Awake in the order -1, 0, 1; for example, left
		/// and right only gives {-1, 1}.
		/// </summary>
		[NonSerialized]
		[HideInInspector]
		public int[] ActiveLanes;

		[NonSerialized]
		[HideInInspector]
		public DoorDescriptor Door;

		[NonSerialized]
		[HideInInspector]
		public HashSet<PoolObject> Children;

		[NonSerialized]
		[HideInInspector]
		public bool CallGarbageCollector;

		private void Reset()
		{
			this.BlockLength = 1f;
			this.BlockWidth = 4f;
			this.BlockHeight = 3f;
			this.Positions = new Vector3[0];
			this.SplinePositions = new Vector3[0];
			this.FineSplinePositions = new Vector3[0];
			this.SplineLength = 0f;
			this.FirstPoint = Vector3.zero;
			this.LastPoint = Vector3.zero;
			this.EnterAngle = 0f;
			this.ExitAngle = 0f;
			this.TrapAction = TrapActionType.None;
			this.LeftLaneCoins = true;
			this.MiddleLaneCoins = true;
			this.RightLaneCoins = true;
			this.LightColor = Color.white;
			this.OwnLight = false;
			this.Door = null;
		}

		private void Awake()
		{
			this.Children = new HashSet<PoolObject>();

			this.UpdateData();

			// This is only a warning; the road still loads with the angles as computed.
			if (this.TrapAction != TrapActionType.None && (this.ExitAngle > 0 || this.ExitAngle < 0 || this.EnterAngle > 0 || this.EnterAngle < 0))
			{
				Debug.LogWarning("Trap enter and exit angles should be 0: " + this.name);
			}

			this.ActiveLanes = new int[(this.LeftLaneCoins ? 1 : 0) + (this.MiddleLaneCoins ? 1 : 0) + (this.RightLaneCoins ? 1 : 0)];
			
			int index = 0;
			if (this.LeftLaneCoins)
			{
				this.ActiveLanes[index++] = -1;
			}

			if (this.MiddleLaneCoins)
			{
				this.ActiveLanes[index++] = 0;
			}

			if (this.RightLaneCoins)
			{
				this.ActiveLanes[index] = 1;
			}

			this.Door = this.GetComponentInChildren<DoorDescriptor>();

			// Blocks and Modificators are cleared at the end of Awake, so code that runs later
			// cannot read them from this instance.
			this.Blocks = null;
			this.Modificators = null;
		}

		private void UpdateData()
		{
			// This only logs. The angle code below still indexes [1] and [Length - 2], so at least
			// two spline points are needed.
			if (this.SplinePositions == null || this.SplinePositions.Length == 0)
			{
				Debug.Log("Problem with spline on " + this.name);
			}

			this.SplineLength = 0f;
			for (int i = 0; i < this.SplinePositions.Length - 1; i++)
			{
				this.SplineLength += Vector3.Distance(this.SplinePositions[i], this.SplinePositions[i + 1]);
			}

			// FineSplinePositions = static Map[name]
			if (!MapFineSplinePositions.TryGetValue(this.name, out this.FineSplinePositions))
			{
				List<Vector3> list = new List<Vector3>();
				float t = 0f;

				// Samples at parameter i / SplineLength with i stepping by 0.1, so a 5-unit road
				// gives about 51 samples. Sampling stops early once the summed chord length t
				// passes SplineLength.
				Vector3 prevPoint = CatmullRomSpline.Calculate(0, this.Positions);
				for (float i = 0; i <= this.SplineLength; i += 0.1F)
				{
					Vector3 point = CatmullRomSpline.Calculate(i / this.SplineLength, this.Positions);
					t += Vector3.Distance(prevPoint, point);
					if (t > this.SplineLength)
					{
						break;
					}

					prevPoint = point;
					list.Add(point);
				}

				this.FineSplinePositions = new Vector3[list.Count];
				list.CopyTo(this.FineSplinePositions);
				// The last sample is overwritten with the exact final spline point, so the fine
				// path ends where the coarse spline ends.
				this.FineSplinePositions[this.FineSplinePositions.Length - 1] = this.SplinePositions[this.SplinePositions.Length - 1];
				MapFineSplinePositions.Add(this.name, this.FineSplinePositions);
			}

			// end Map[name]

			this.FirstPoint = this.FineSplinePositions[0];

			this.LastPoint = this.FineSplinePositions[this.FineSplinePositions.Length - 1];

			// Angle of the first segment in the XZ plane, measured from +Z and rounded to 0.1
			// degree. The cross product's y equals the direction's x, so segments heading toward
			// +X are positive: (1,0,1) gives 45 and (-1,0,1) gives -45.
			Vector3 enterDirection = FlatY(this.SplinePositions[1] - this.SplinePositions[0]);
			EnterAngle = Vector3.Angle(Vector3.forward, enterDirection);
			EnterAngle = (float)Math.Round(EnterAngle, 1, MidpointRounding.AwayFromZero);
			if (Vector3.Cross(Vector3.forward, enterDirection).y < 0)
			{
				EnterAngle = -EnterAngle;
			}

			Vector3 exitDirection = FlatY(this.SplinePositions[this.SplinePositions.Length - 1] - this.SplinePositions[this.SplinePositions.Length - 2]);
			ExitAngle = Vector3.Angle(Vector3.forward, exitDirection);
			ExitAngle = (float) Math.Round(ExitAngle, 1, MidpointRounding.AwayFromZero);
			if (Vector3.Cross(Vector3.forward, exitDirection).y < 0)
			{
				ExitAngle = -ExitAngle;
			}

			// Turn across the whole road; for example, entering at 0 and exiting at 90 gives 90.
			RoadAngle = ExitAngle - EnterAngle;

			// Y!!
			enterDirection = FlatX(this.SplinePositions[1] - this.SplinePositions[0]);
			// Vertical angles use the YZ plane. The cross product's x equals minus the direction's
			// y, so rising segments come out negative: (0,1,1) gives -45.
			EnterAngleY = Vector3.Angle(Vector3.forward, enterDirection);
			EnterAngleY = (float) Math.Round(EnterAngleY, 1, MidpointRounding.AwayFromZero);
			if (Vector3.Cross(Vector3.forward, enterDirection).x < 0)
			{
				EnterAngleY = -EnterAngleY;
			}

			exitDirection = FlatX(this.SplinePositions[this.SplinePositions.Length - 1] - this.SplinePositions[this.SplinePositions.Length - 2]);
			ExitAngleY = Vector3.Angle(Vector3.forward, exitDirection);
			ExitAngleY = (float)Math.Round(ExitAngleY, 1, MidpointRounding.AwayFromZero);
			if (Vector3.Cross(Vector3.forward, exitDirection).x < 0)
			{
				ExitAngleY = -ExitAngleY;
			}
		}

		private static Vector3 FlatX(Vector3 v)
		{
			return new Vector3(0, v.y, v.z);
		}

		private static Vector3 FlatY(Vector3 v)
		{
			return new Vector3(v.x, 0, v.z);
		}

		public Vector3 GetWorldFirstPoint(Vector3 eulerAngles)
		{
			// Side effect: this moves the road to the origin with the given rotation, and
			// GetWorldLastPoint called afterwards uses that placement.
			this.transform.position = Vector3.zero;
			this.transform.eulerAngles = eulerAngles;
			return this.transform.TransformPoint(this.FirstPoint);
		}

		public Vector3 GetWorldLastPoint()
		{
			return this.transform.TransformPoint(this.LastPoint);
		}

		/// <summary>
		/// An odd point count takes the middle point, so 5 points give index 2. An even count
		/// averages the two middle points, so 4 points give the midpoint of indices 1 and 2.
		/// </summary>
		public Vector3 GetWorldCenter()
		{
			if (this.SplinePositions.Length == 1)
			{
				return this.transform.TransformPoint(this.SplinePositions[0]);
			}

			if (this.SplinePositions.Length % 2 == 1)
			{
				// odd number
				return this.transform.TransformPoint(this.SplinePositions[this.SplinePositions.Length / 2]);
			}

			// even number
			return this.transform.TransformPoint(Vector3.Lerp(this.SplinePositions[this.SplinePositions.Length / 2 - 1], this.SplinePositions[this.SplinePositions.Length / 2], 0.5f));
		}

		/// <summary>
		/// From the middle lane, or when the middle lane is blocked, any active lane is picked
		/// uniformly. From a side lane, the draw repeats until it is not the opposite side, so the
		/// result never skips over the middle. The loop can end because the middle lane is allowed
		/// in that branch. Any other currentLane throws.
		/// </summary>
		public int RandomLane(int currentLane)
		{
			if (currentLane == 0 || !this.IsLaneAllowed(0))
			{
				return this.ActiveLanes[Random.Range(0, this.ActiveLanes.Length)];
			}

			// left
			if (currentLane == -1)
			{
				int lane = this.ActiveLanes[Random.Range(0, this.ActiveLanes.Length)];
				while (lane == 1)
				{
					lane = this.ActiveLanes[Random.Range(0, this.ActiveLanes.Length)];
				}

				return lane;
			}

			// right
			if (currentLane == 1)
			{
				int lane = this.ActiveLanes[Random.Range(0, this.ActiveLanes.Length)];
				while (lane == -1)
				{
					lane = this.ActiveLanes[Random.Range(0, this.ActiveLanes.Length)];
				}

				return lane;
			}

			throw new Exception("wrong lane: " + currentLane);
		}

		public bool IsLaneAllowed(int lane)
		{
			switch (lane)
			{
				case -1:
					return this.LeftLaneCoins;
				case 0:
					return this.MiddleLaneCoins;
				case 1:
					return this.RightLaneCoins;
			}

			return false;
		}

		public int FreeLanesKey()
		{
			// Three-bit mask with left as 4, middle as 2 and right as 1; for example, left and
			// right only gives 5.
			return ((this.LeftLaneCoins ? 1 : 0) << 2) | ((this.MiddleLaneCoins ? 1 : 0) << 1) | (this.RightLaneCoins ? 1 : 0);
		}

		public override int GetEffectiveId()
		{
			return Id;
		}
	}
}
