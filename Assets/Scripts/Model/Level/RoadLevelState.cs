/*
 * Moves the player along the current road's fine spline points each frame. It advances to the next
 * road when one ends and hands off to a crossroads state when a crossroads is reached.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class RoadLevelState : LevelState
	{
		private int splineIndex;

		public RoadLevelState(LevelController controller)
			: base(controller)
		{ }

		public override void PostInitialize()
		{
			model.SetDestination(splineIndex = 1);
		}

		public override void Update(float deltaTime)
		{
			RoadModel roadModel = model.Road.RoadModel;
			if (roadModel.HasLight)
			{
				controller.EnvironmentLight.color = Color.Lerp(controller.EnvironmentLight.color, roadModel.LightColor, 3 * deltaTime);
			}
			if (roadModel.CallGarbageCollector)
			{
				GC.Collect();
				// Cleared so the collection runs only once for the road.
				roadModel.CallGarbageCollector = false;
			}
			float moveLen = controller.Velocity * deltaTime;
			// A single frame may pass several spline points. With 10 fine points, indexes up to 8
			// are targets; reaching 9 returns the road to the pool and restarts at point 0 of the
			// ForwardTree.
			while (model.Destination.magnitude <= moveLen)
			{
				if (model.Road.CrossroadsModel)
				{
					throw new Exception("road state cannot process crossroads");
				}
				splineIndex++;
				if (splineIndex >= model.Road.RoadModel.FineSplinePositions.Length - 1)
				{
					splineIndex = 0;
					model.ReturnToPool(model.Road, 1);
					model.Road = model.Road.RoadModel.ForwardTree;
					if (model.Road.CrossroadsModel)
					{
						var crossState = new CrossroadsMinPointLevelState(controller);
						controller.SetState(crossState);
						// Updating the new state with the same deltaTime keeps this frame's
						// movement.
						crossState.Update(deltaTime);
						return;
					}
					model.ContinuePath();
				}
				model.SetDestination(splineIndex);
			}
			controller.Model.AddDistance(moveLen);
			model.Move(-model.Destination.normalized*moveLen, deltaTime);
		}
	}
}
