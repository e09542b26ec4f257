/*
 * Maps pairs of old and new states to actions and runs the action registered for a pair on
 * request. States are arbitrary objects used as dictionary keys, so they are matched by their
 * Equals and GetHashCode, which lets boxed enum values match.
 */
namespace DorvaLin.Core.DSL.ViewModel.Login
{
    using System;
    using System.Collections.Generic;

    public class StateTransitions
    {
        /// <summary>
        /// Outer key is the old state, inner key is the new state, value is the action to run.
        /// </summary>
        private readonly Dictionary<object, Dictionary<object, Action>> _stateTransitionDictionary = new Dictionary<object, Dictionary<object, Action>>();

        public void AddTransition(object oldState, object newState, Action action)
        {
            if (!_stateTransitionDictionary.ContainsKey(oldState))
            {
                _stateTransitionDictionary[oldState] = new Dictionary<object, Action>();
            }

            // Registering the same pair again replaces the earlier action.
            _stateTransitionDictionary[oldState][newState] = action;
        }

        public void DoTransitionBetween(object oldState, object newState)
        {
            // An unregistered pair throws KeyNotFoundException from the dictionary indexer, and a
            // null state throws ArgumentNullException.
            _stateTransitionDictionary[oldState][newState].Invoke();
        }
    }
}
