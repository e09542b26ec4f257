/*
 * Gives factory subclasses an activity to build views with: a static override that is set only
 * while ExecuteForActivity runs its action, otherwise AppActivity.Instance.
 */
using System;
using DorvaLin.Android.Core.Activities;

namespace DorvaLin.Android.Core.Views.Controls
{
    /// <summary>
    /// Base class for other factories
    /// </summary>
    public abstract class ControlFactory
    {
        protected static ActivityBase Context => _currentActivity ?? AppActivity.Instance;
        private static ActivityBase _currentActivity;

        public static void ExecuteForActivity(ActivityBase activity, Action action)
        {
            _currentActivity = activity;

            try
            {
                action();
            }
            finally
            {
                // Cleared in finally, so a throwing action still returns Context to
                // AppActivity.Instance.
                _currentActivity = null;
            }
        }
    }
}
