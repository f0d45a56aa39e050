/*
 * Base for state objects kept in a field and swapped via SwitchState or ReturnToState; Idle is a
 * shared do-nothing state.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Common
{
    public abstract class GenericState
    {
        public static readonly GenericState Idle = new IdleSubState();

		private class IdleSubState : GenericState {}

        protected GenericState() { }

        public virtual void Initialize() { }

		public virtual void PostInitialize() { }

        public virtual void Update(float deltaTime) { }

        public virtual void Destroy() { }

        /// <summary>
        /// The field is set before any callback, and the new state initializes before the old one
        /// is destroyed; switching a state to itself runs all three on one object.
        /// </summary>
        public static void SwitchState<T>(ref T stateField, T newState) where T : GenericState
        {
            var oldState = stateField;
            stateField = newState;
            if (newState != null)
            {
                newState.Initialize();
            }
            if (oldState != null)
            {
                oldState.Destroy();
            }
            if (newState != null)
            {
                newState.PostInitialize();
            }
        }

        /// <summary>
        /// Only the old state's Destroy runs; the new one gets no setup calls.
        /// </summary>
        public static void ReturnToState<T>(ref T stateField, T newState) where T : GenericState
        {
            var oldState = stateField;
            stateField = newState;
            if (oldState != null)
            {
                oldState.Destroy();
            }
        }
    }
}
