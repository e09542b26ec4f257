/*
 * Base activity for the app's screens: it routes view inflation through ViewPump, passes
 * permission results to the Permissions plugin, and offers helpers that color the status and
 * navigation bars. The bar helpers do nothing on Android versions too old for the matching
 * light-bar flag, or when there is no window.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using Inflationx.ViewPump;
using Plugin.Permissions;
using DorvaLin.Android.Core.Util;

using AndroidColor = Android.Graphics.Color;
using ABinding = Android.Content.PM.Permission;

namespace DorvaLin.Android.Core.Activities
{
    public class ActivityBase : AppCompatActivity
    {
        protected override void AttachBaseContext(Context baseContext)
        {
            // Wrapping the base context sends view inflation in this activity through ViewPump.
            var wrapper = ViewPumpContextWrapper.Wrap(baseContext);

            base.AttachBaseContext(wrapper);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] ABinding[] grantResults)
        {
            // Passed to the plugin first, so permission requests made through it get their result;
            // the framework still gets the call afterwards.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected void SetStatusBarColor(AndroidColor color, bool isLightStatusBarColor)
        {
            // The light status bar flag needs API 23 (M); on older versions, or with no window,
            // the call is ignored and the bar keeps its color.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M ||
                Window == null)
            {
                return;
            }

            Window.SetStatusBarColor(color);
            Window.ToggleSystemUiFlag(SystemUiFlags.LightStatusBar, isLightStatusBarColor);
        }

        protected void SetNavigationBarColor(AndroidColor color, bool isLightNavigationBarColor)
        {
            // The light navigation bar flag needs API 26 (O), so the navigation bar is left
            // untouched below that.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O ||
                Window == null)
            {
                return;
            }

            Window.SetNavigationBarColor(color);
            Window.ToggleSystemUiFlag(SystemUiFlags.LightNavigationBar, isLightNavigationBarColor);
        }

        protected void ResetNavigationBarColor()
        {
            // Black with dark-bar styling; on versions before API 26 this does nothing, like
            // SetNavigationBarColor.
            SetNavigationBarColor(AndroidColor.Black, false);
        }
    }
}
