/*
 * Moves toward the crossroads' entry point and, once this frame's step reaches it, hands the rest
 * of the frame to CrossroadsLevelState.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class CrossroadsMinPointLevelState : LevelState
	{
		public CrossroadsMinPointLevelState(LevelController controller)
			: base(controller)
		{ }

		public override void PostInitialize()
		{
			model.Destination = model.Road.Transform.TransformPoint(model.Road.CrossroadsModel.MinPoint);
		}

		public override void Update(float deltaTime)
		{
			// finish path transition
			float moveDistance = controller.Velocity * deltaTime;
			// The destination's length is the remaining distance, so positions are measured from
			// the world origin.
			if (model.Destination.magnitude <= moveDistance)
			{
				CrossroadsLevelState state = new CrossroadsLevelState(controller);
				controller.SetState(state);
				state.Update(deltaTime);
				return;
			}

			controller.Model.AddDistance(moveDistance);
			model.Move(-model.Destination.normalized * moveDistance, deltaTime);
		}
	}
}
