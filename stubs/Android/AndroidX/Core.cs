// Stand-in for the Android host API: androidx.core (ContextCompat, ActivityCompat, DrawableCompat), which forward to the platform calls.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);

        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, context.Theme);

        public static ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id, context.Theme);

        // Runs each command on the main thread.
        public static Java.Util.Concurrent.IExecutor GetMainExecutor(Context context) => new MainExecutor();

        sealed class MainExecutor : Java.Lang.Object, Java.Util.Concurrent.IExecutor
        {
            public void Execute(Java.Lang.IRunnable command)
            {
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(command.Run);
            }
        }

        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
        {
            if (permission == null)
            {
                throw new Java.Lang.IllegalArgumentException("permission must be non-null");
            }
            return context.PackageManager.CheckPermission(permission, context.PackageName);
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        // The answer comes back through the activity, as after the system's permission dialog.
        public static void RequestPermissions(global::Android.App.Activity activity, string[] permissions, int requestCode)
        {
            // No dialog appears and nothing is granted: each result is the permission's current
            // state, so one not yet granted comes back denied, where a device would ask the user
            // first.
            var results = permissions.Select(p => activity.PackageManager.CheckPermission(p, activity.PackageName)).ToArray();
            activity.RunOnUiThread(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;

        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint)
        {
            drawable.SetTint(tint);
        }
    }
}
