/*
 * Holds a crossroads piece of the path: its authored local points and exit angles, and its runtime
 * turn state. Swipes go through ProcessTurnMotion, which records an explicit Direction only for
 * sides set in ActiveDirections. GetDirection returns that choice, or, when auto-turning is
 * allowed, a side picked once and cached in AutoDirection. GetWorldFirstPoint repositions the
 * cached transform, which changes what the other world-point getters return.
 */
using System;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Model.Player;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
    public class CrossroadsModel : PathNode
    {
        public Vector3 FirstPoint;
        public Vector3 MinPoint;

        public Vector3 MaxPoint;
        public Vector3 LeftPoint;
        public Vector3 RightPoint;

        public RoadDirection AllowedDirections;

        public CrossroadsControlType ControlType;

        public float LeftExitAngle;
        public float RightExitAngle;

        public Vector3 FallDownPoint;

        [HideInInspector]
        public RoadDirection Direction;

        [HideInInspector]
        public RoadDirection AutoDirection;

        [HideInInspector]
        public RoadDirection ActiveDirections;

        [HideInInspector]
        public bool Baked;

        [HideInInspector]
        public float WorldLeftExitAngle;

        [HideInInspector]
        public float WorldRightExitAngle;

        private Transform t;

        /// <summary>
        /// Unity calls this when the component is added or reset in the editor; the exits default
        /// to a quarter turn either way, with swipe control.
        /// </summary>
        private void Reset()
        {
            FirstPoint = Vector3.zero;
            MinPoint = Vector3.zero;
            MaxPoint = Vector3.zero;
            LeftPoint = Vector3.zero;
            RightPoint = Vector3.zero;
            AllowedDirections = RoadDirection.None;
            ControlType = CrossroadsControlType.Swipe;
            LeftExitAngle = -90f;
            RightExitAngle = 90f;
            FallDownPoint = Vector3.zero;
        }

        private void Awake()
        {
            // The transform is cached here, so the world-point getters below need Awake to have
            // run first.
            t = transform;
        }

        public Vector3 GetWorldFirstPoint(Vector3 eulerAngles)
        {
            // The transform is moved to the origin with the given rotation, so the result is a
            // rotated offset from the crossroads origin; the transform keeps this pose, and later
            // Min/Max/Left/Right calls use it too.
            t.position = Vector3.zero;
            t.eulerAngles = eulerAngles;
            return t.TransformPoint(FirstPoint);
        }

        public Vector3 GetWorldMinPoint()
        {
            return t.TransformPoint(MinPoint);
        }

        public Vector3 GetWorldMaxPoint()
        {
            return t.TransformPoint(MaxPoint);
        }

        public Vector3 GetWorldLeftPoint()
        {
            return t.TransformPoint(LeftPoint);
        }

        public Vector3 GetWorldRightPoint()
        {
            return t.TransformPoint(RightPoint);
        }

        /// <summary>
        /// With onlyCheck true, the caller learns whether the swipe would turn, and Direction is
        /// left alone; otherwise a swipe toward an inactive side clears Direction to None.
        /// </summary>
        public bool ProcessTurnMotion(UserMotionType motionType, bool onlyCheck)
        {
            if (motionType == UserMotionType.SwipeLeft && (ActiveDirections & RoadDirection.Left) == RoadDirection.Left)
            {
                if (!onlyCheck)
                {
                    this.Direction = RoadDirection.Left;
                }

                return true;
            }

            if (motionType == UserMotionType.SwipeRight && (ActiveDirections & RoadDirection.Right) == RoadDirection.Right)
            {
                if (!onlyCheck)
                {
                    this.Direction = RoadDirection.Right;
                }

                return true;
            }

            if (!onlyCheck)
            {
                this.Direction = RoadDirection.None;
            }
            
            return false;
        }

        #region Pool

        public override int GetEffectiveId()
        {
            return Id;
        }

        #endregion

        /// <summary>
        /// The random side is chosen on the first auto call and reused while AutoDirection stays
        /// non-None; an explicit Direction from a swipe wins over it.
        /// </summary>
        public RoadDirection GetDirection(bool allowAutoDirection)
        {
            if (!allowAutoDirection)
            {
                return Direction;
            }

            if (AutoDirection == RoadDirection.None)
            {
                if ((ActiveDirections & RoadDirection.Both) == RoadDirection.Both)
                {
                    // Random.value lies in 0..1, so values up to 0.5 pick Left, giving an even
                    // split.
                    AutoDirection = UnityEngine.Random.value <= 0.5f ? RoadDirection.Left : RoadDirection.Right;
                }
                else
                {
                    // One open side gives that side; no open side gives None, which leaves
                    // AutoDirection unset so the next call tries again.
                    AutoDirection = ActiveDirections & RoadDirection.Both;
                }
            }

            return Direction == RoadDirection.None ? AutoDirection : Direction;
        }

        public void EnableSideRendering(bool enable, RoadDirection directions)
        {
            if (((ActiveDirections & RoadDirection.Left) & directions) == RoadDirection.Left)
            {
                // The first piece of the side is switched on whatever enable is; only the pieces
                // after it, followed through ForwardTree until it is null, take enable.
                LeftTree.EnableRendering(true);

                PoolObject poolObject = LeftTree.RoadModel.ForwardTree;
                while (poolObject != null)
                {
                    poolObject.EnableRendering(enable);
                    poolObject = poolObject.RoadModel.ForwardTree;
                }
            }

            if (((ActiveDirections & RoadDirection.Right) & directions) == RoadDirection.Right)
            {
                RightTree.EnableRendering(true);

                PoolObject poolObject = RightTree.RoadModel.ForwardTree;
                while (poolObject != null)
                {
                    poolObject.EnableRendering(enable);
                    poolObject = poolObject.RoadModel.ForwardTree;
                }
            }
        }
    }
}
