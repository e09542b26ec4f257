// Stand-in for Plugin.CurrentActivity: CrossCurrentActivity.Current keeps the activity the app sets on it, or, once
// Init has been given the application, the activity last resumed.
using Android.App;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        private sealed class CurrentActivityImplementation : Java.Lang.Object, ICurrentActivity, Application.IActivityLifecycleCallbacks
        {
            public Activity Activity { get; set; }

            public void Init(Application application)
            {
                application.RegisterActivityLifecycleCallbacks(this);
            }

            public void OnActivityCreated(Activity activity, global::Android.OS.Bundle savedInstanceState)
            {
                Activity = activity;
            }

            public void OnActivityResumed(Activity activity)
            {
                Activity = activity;
            }

            public void OnActivityDestroyed(Activity activity)
            {
                if (Activity == activity)
                {
                    Activity = null;
                }
            }

            public void OnActivityStarted(Activity activity)
            {
            }

            public void OnActivityPaused(Activity activity)
            {
            }

            public void OnActivityStopped(Activity activity)
            {
            }

            public void OnActivitySaveInstanceState(Activity activity, global::Android.OS.Bundle outState)
            {
            }
        }
    }
}
