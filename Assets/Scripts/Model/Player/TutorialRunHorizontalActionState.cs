/*
 * Runs the player through the tutorial stretch of road, layering hint indicators and action
 * counting on top of the regular run state. Each frame it first hands control to a plain run state
 * if the tutorial stretch has ended; otherwise it updates jump, slide and tilt hints, then turn
 * and tap, which may consume the current input. Only when neither turn nor tap consumed it does
 * the inherited run logic execute. A move's hints stay hidden once the saved player model marks
 * that tutorial completed.
 */
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Model.Level;
using Assets.Scripts.Runtime;
using UnityEngine;
using GameModel;
using RoadModel = Assets.Scripts.Model.Level.RoadModel;

namespace Assets.Scripts.Model.Player
{
    public class TutorialRunHorizontalActionState : RunHorizontalActionState
    {
        public TutorialRunHorizontalActionState(PlayerController controller) : base(controller) { }

        public override void PostInitialize()
        {
            base.PostInitialize();
            controller.TutorialMenuBinding.Deactivate();

            // Counters for every road tutorial restart at zero each time this state begins.
            controller.TutorialActions[TutorialType.RoadTurn] = 0;
            controller.TutorialActions[TutorialType.RoadSlide] = 0;
            controller.TutorialActions[TutorialType.RoadJump] = 0;
            controller.TutorialActions[TutorialType.RoadTap] = 0;
            controller.TutorialActions[TutorialType.RoadTilt] = 0;
        }

        public override void Update(float deltaTime)
        {
            if (!controller.Level.Model.IsInsideTutorial())
            {
                // The new state's Update runs this same frame so no frame of movement is lost at
                // the handoff.
                PlayerHorizontalActionState state = new RunHorizontalActionState(controller);
                controller.SetHorizontalActionState(state);
                state.Update(deltaTime);
                return;
            }

            PlayerModel playerModel = SerializationHelper.PlayerModel;

            // Jump, slide and tilt only read the input, so they run before turn and tap, which can
            // clear it.
            ProcessJump(playerModel);
            ProcessSlide(playerModel);
            ProcessTilt(playerModel);

            bool turnConsumed = ProcessTurn(playerModel);
            bool tapConsumed = ProcessTap(playerModel);

            // A consumed swipe or door tap skips steering for this frame.
            if (!tapConsumed && !turnConsumed)
                base.Update(deltaTime);
        }

        private void ProcessSlide(PlayerModel playerModel)
        {
            if (!playerModel.IsTutorialCompleted(TutorialType.RoadSlide))
            {
                Vector3? trapPoint = ForwardTrapPoint(controller.Level.Model.Road, TrapActionType.Slide);
                // The hint shows when the next slide trap's world center lies within SlideDistance
                // of the world origin; jump uses JumpDistance + 2, tilt and tap JumpDistance + 5.
                ShowIndicator(TutorialKey.RoadSlide, trapPoint.HasValue && trapPoint.Value.magnitude <= controller.SlideDistance);
            }
            else
            {
                ShowIndicator(TutorialKey.RoadSlide, false);
            }
            // Counted whenever a down swipe is pending, whether or not a slide trap is near.
            if (controller.MotionType == UserMotionType.SwipeDown) controller.IncrementTutorialAction(TutorialType.RoadSlide);
        }

        private void ProcessJump(PlayerModel playerModel)
        {
            if (!playerModel.IsTutorialCompleted(TutorialType.RoadJump))
            {
                Vector3? trapPoint = ForwardTrapPoint(controller.Level.Model.Road, TrapActionType.Jump);
                ShowIndicator(TutorialKey.RoadJump, trapPoint.HasValue && trapPoint.Value.magnitude <= controller.JumpDistance + 2);
            }
            else
            {
                ShowIndicator(TutorialKey.RoadJump, false);
            }
            if (controller.MotionType == UserMotionType.SwipeUp) controller.IncrementTutorialAction(TutorialType.RoadJump);
        }

        private void ProcessTilt(PlayerModel playerModel)
        {
            if (!playerModel.IsTutorialCompleted(TutorialType.RoadTilt))
            {
                Vector3? trapPoint = ForwardTrapPoint(controller.Level.Model.Road, TrapActionType.Tilt);
                ShowIndicator(TutorialKey.RoadTilt, trapPoint.HasValue && trapPoint.Value.magnitude <= controller.JumpDistance + 5);
            }
            else
            {
                ShowIndicator(TutorialKey.RoadTilt, false);
            }
        }

        private bool ProcessTap(PlayerModel playerModel)
        {
            if (!playerModel.IsTutorialCompleted(TutorialType.RoadTap))
            {
                Vector3? trapPoint = ForwardTrapPoint(controller.Level.Model.Road, TrapActionType.Tap);
                ShowIndicator(TutorialKey.RoadTap, trapPoint.HasValue && trapPoint.Value.magnitude <= controller.JumpDistance + 5);
            }
            else
            {
                ShowIndicator(TutorialKey.RoadTap, false);
            }

            // Tap on the trap
            if (controller.MotionType == UserMotionType.Tap || controller.SecondaryMotionType == UserMotionType.Tap)
            {
                // A tap that misses a door falls through, so the base state still handles and
                // clears it.
                if (!CheckTapTrap()) return false;

                if (controller.MotionType == UserMotionType.Tap)
                    controller.MotionType = UserMotionType.None;

                if (controller.SecondaryMotionType == UserMotionType.Tap)
                    controller.SecondaryMotionType = UserMotionType.None;

                controller.IncrementTutorialAction(TutorialType.RoadTap);
                return true;
            }
            return false;
        }

        private bool ProcessTurn(PlayerModel playerModel)
        {
            if (!playerModel.IsTutorialCompleted(TutorialType.RoadTurn))
            {
                // Called with true here only to decide which arrow to show; right is checked
                // first, so at most one direction is shown.
                if (controller.Level.Model.ProcessTurnMotion(UserMotionType.SwipeRight, controller.TurnMotionDistance, true))
                {
                    ShowIndicator(TutorialKey.RoadTurnRight, true);
                    ShowIndicator(TutorialKey.RoadTurnLeft, false);
                }
                else if (controller.Level.Model.ProcessTurnMotion(UserMotionType.SwipeLeft, controller.TurnMotionDistance, true))
                {
                    ShowIndicator(TutorialKey.RoadTurnRight, false);
                    ShowIndicator(TutorialKey.RoadTurnLeft, true);
                }
                else
                {
                    ShowIndicator(TutorialKey.RoadTurnRight, false);
                    ShowIndicator(TutorialKey.RoadTurnLeft, false);
                }
            }
            else
            {
                ShowIndicator(TutorialKey.RoadTurnRight, false);
                ShowIndicator(TutorialKey.RoadTurnLeft, false);
            }

            // Turn on dead end
            UserMotionType motionType = controller.MotionType;
            if (motionType == UserMotionType.SwipeLeft || motionType == UserMotionType.SwipeRight)
            {
                controller.MotionType = UserMotionType.None;

                // The turn counter rises only when the turn succeeds, but the swipe is consumed
                // either way.
                if (controller.Level.Model.ProcessTurnMotion(motionType, controller.TurnMotionDistance, false))
                {
                    controller.IncrementTutorialAction(TutorialType.RoadTurn);
                }

                // Returning true on any sideways swipe keeps the base Update from processing it a
                // second time.
                return true;
            }

            return false;
        }

        public override bool IsTutorial
        {
            get { return true; }
        }

        private void ShowIndicator(TutorialKey key, bool show)
        {
            // Called every frame for each hint, so indicators follow the trap distance
            // continuously.
            TutorialMenuItemBinding binding = controller.TutorialMenuBinding.MapItems[key];

            if (show)
            {
                binding.Activate();
            }
            else
            {
                binding.Deactivate(false);
            }
        }

        private static Vector3? ForwardTrapPoint(PoolObject poolObject, TrapActionType type)
        {
            // A start object without a road model yields no point.
            if (!poolObject.RoadModel) return null;

            // Walks forward along ForwardTree links, stopping at a missing, pooled or road-less
            // object, and returns the world center of the first segment whose TrapAction matches;
            // null if none does.
            for (PoolObject current = poolObject; 
                current != null && !current.IsInPool && current.RoadModel; 
                current = current.RoadModel.ForwardTree)
            {
                if (current.RoadModel.TrapAction != type) continue;
                return current.RoadModel.GetWorldCenter();
            }

            return null;
        }
    }
}
