/*
 * Drives the player during the normal run: each frame it reads the controller's pending motion and
 * either steers by device tilt or forwards a left or right swipe to the level as a turn. Taps are
 * raycast against doors, in this state and in its tutorial subclass, and cleared from both motion
 * slots once handled, so each tap is used once.
 */
using Assets.Scripts.Model.Common;
using Assets.Scripts.Model.Level;
using UnityEngine;

namespace Assets.Scripts.Model.Player
{
	/// <summary>
	/// Responsible for horizontal motion rotate model according to moved tile angle.
	/// Responsible for slowing running animation according to velocity.
	/// </summary>
	public class RunHorizontalActionState : PlayerHorizontalActionState
	{
		private float currentStrafe;

		public RunHorizontalActionState(PlayerController controller) : base(controller) { }

		public override void PostInitialize()
		{
			// Starts from the animator's current strafe value so the lean blends on from the
			// previous state instead of jumping.
			currentStrafe = controller.Animator.GetFloat(controller.AnimIdStrafe);
			controller.TutorialMenuBinding.Deactivate();
		}

		public override void Update(float deltaTime)
		{
			UserMotionType motionType = controller.MotionType;

			switch (motionType)
			{
				case UserMotionType.None:
				case UserMotionType.SwipeUp:
				case UserMotionType.SwipeDown:
				case UserMotionType.Tap:

					// Rotation Control
					controller.ApplyRotation(deltaTime);

					// Slow animation according to velocity
					controller.Animator.SetFloat(controller.AnimIdHorizontalVelocity, controller.Level.Velocity);

					// Make player leans by tilting
					float accelX = Input.acceleration.x;
					// Blend rate grows with tilt: |x| of 0 gives 1, 0.5 gives 8, and Lerp clamps
					// so 1 or more gives 15.
					float tiltBlend = Mathf.Lerp(1, 15, Mathf.Abs(accelX));

					Transform rootTransform = controller.RootTransform;
					// Offset is ten times the tilt, capped to [-1, 1]; x = 0.05 gives 0.5, x =
					// -0.3 gives -1.
					controller.HorizontalOffset = accelX < 0 ? Mathf.Max(-1, 10*accelX) : Mathf.Min(1, 10*accelX);

					Vector3 currentPosition = rootTransform.position;
					Vector3 tiltedPosition = rootTransform.rotation * new Vector3(controller.HorizontalOffset, currentPosition.y, 0);

					float tiltStrafeDistance = (accelX < 0 ? -1 : 1) * Vector3.Distance(currentPosition, tiltedPosition);

					this.currentStrafe = Mathf.Lerp(currentStrafe, Mathf.Clamp(tiltStrafeDistance, -1, 1), 2.5f * deltaTime);
					controller.Animator.SetFloat(controller.AnimIdStrafe, this.currentStrafe);
					rootTransform.position = Vector3.Lerp(currentPosition, tiltedPosition, tiltBlend * deltaTime);

					break;

				case UserMotionType.SwipeLeft:
				case UserMotionType.SwipeRight:
					// Cleared before the turn is processed so the swipe is not handled again next
					// frame; the tutorial passes true instead only to choose which turn hint to
					// show.
					controller.MotionType = UserMotionType.None;
					controller.Level.Model.ProcessTurnMotion(motionType, controller.TurnMotionDistance, false);
					break;
			}

			// Tap control applies both on regular run and tutorial.
			if (motionType == UserMotionType.Tap || controller.SecondaryMotionType == UserMotionType.Tap)
			{
				CheckTapTrap();

				if (motionType == UserMotionType.Tap)
					controller.MotionType = UserMotionType.None;

				if (controller.SecondaryMotionType == UserMotionType.Tap)
					controller.SecondaryMotionType = UserMotionType.None;
			}
		}

		protected bool CheckTapTrap()
		{
			// Casts from the camera through the touch point out to the far clip plane against
			// tap-target layers only; only a hit carrying a DoorDescriptor opens it and reports
			// the finger as consumed.
			Ray touchRay = controller.CameraRepeater.Camera.ScreenPointToRay(controller.MotionPosition);
			RaycastHit hitInfo;
			if (!Physics.Raycast(touchRay, out hitInfo, 
			                     controller.CameraRepeater.Camera.farClipPlane, 
			                     Constants.LayerTapTargetMask))
			{
				return false;
			}
			
			DoorDescriptor descriptor = hitInfo.collider.GetComponent<DoorDescriptor>();
            if (!descriptor) return false;

            descriptor.Open();
            controller.OnTapConsumed(controller.MotionFinger);

            return true;
		}
	}
}
