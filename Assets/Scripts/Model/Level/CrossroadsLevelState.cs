/*
 * Moves the player across a crossroads and onto the chosen branch. Once a direction is set and
 * enough of the crossing is covered, the crossroads and the other branch go back to the pool and a
 * RoadLevelState takes over in the same frame. With no direction by the far end, the player's fail
 * handler runs.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class CrossroadsLevelState : LevelState
	{
		private CrossroadsModel crossroadsModel;
        private float maxDistance;

		public CrossroadsLevelState(LevelController controller)
			: base(controller)
		{ }

		public override void PostInitialize()
		{
			crossroadsModel = model.Road.CrossroadsModel;
			// Length of the crossing, used to turn progress into a fraction.
			maxDistance = Vector3.Distance(crossroadsModel.MinPoint, crossroadsModel.MaxPoint);
			model.Destination = model.Road.Transform.TransformPoint(crossroadsModel.MaxPoint);
			crossroadsModel.AutoDirection = RoadDirection.None;
		}

		public override void Update(float deltaTime)
		{
			bool allowAutoDirection = controller.Player.ImmuneTime > 0;
			float offset = (1 + controller.Player.HorizontalOffset) / 2; // [-1, 1] -> [0, 1]
			RoadDirection direction = crossroadsModel.GetDirection(allowAutoDirection);
			if (direction == RoadDirection.Right)
				offset = 1 - offset;

			// Turning point as a fraction of the crossing, from 0 to 0.35: HorizontalOffset -1
			// with a Left turn gives 0, an immediate turn, while with a Right turn it gives 1,
			// capped to 0.35.
			offset = Mathf.Min(offset, 0.35f);

			float minDistance = crossroadsModel.GetWorldMinPoint().magnitude;
			float moveDistance = controller.Velocity * deltaTime;

			// Fraction covered after this step: with maxDistance 10, minDistance 2 and a step of
			// 1, it is 0.3.
			float normalizedDistance = (minDistance + moveDistance) / maxDistance;

			// check turn
			if (direction != RoadDirection.None && normalizedDistance >= offset)
			{
				// update model
				RoadLevelState nextState = SwitchToRoad(allowAutoDirection);
				// Runs the new state with the same deltaTime, so this frame's movement is not
				// lost.
				nextState.Update(deltaTime);
			}
			else
			{
				// update model
				controller.Model.AddDistance(moveDistance);

				// fail ?
				if (direction == RoadDirection.None && normalizedDistance >= 1)
				{
					// If the player does not handle the fall, the piece is left by auto direction
					// instead.
					if (!controller.Player.OnCrossRoadsFail(model.Road.Transform.TransformPoint(crossroadsModel.FallDownPoint)))
					{
						Debug.LogWarning("Old style autorun");
						SwitchToRoad(true).Update(deltaTime);	
					}
					
				}
				else
					model.Move(-model.Destination.normalized * moveDistance, deltaTime);
			}
		}

		/// <summary>
		/// Order: return the crossroads, pick the branch, return every piece of the other branch,
		/// extend the path, then install the road state.
		/// </summary>
		private RoadLevelState SwitchToRoad(bool allowAutoDirection)
		{
			controller.OnSwitchToRoad();
			model.ReturnToPool(model.Road, 1f);

			RoadDirection direction = crossroadsModel.GetDirection(allowAutoDirection);
			crossroadsModel.EnableSideRendering(true, direction);
			model.Road = direction == RoadDirection.Left ? crossroadsModel.LeftTree : crossroadsModel.RightTree;
			PoolObject roadBack = direction == RoadDirection.Left ? crossroadsModel.RightTree : crossroadsModel.LeftTree;
			while (roadBack != null)
			{
				model.ReturnToPool(roadBack, 1f);
				roadBack = roadBack.RoadModel.ForwardTree;
			}

			model.ContinuePath();

			RoadLevelState state = new RoadLevelState(controller);
			controller.SetState(state);

			return state;
		}
	}
}
