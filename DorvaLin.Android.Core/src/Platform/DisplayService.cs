using System;
using Android.Views;
using Microsoft.Maui.ApplicationModel;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Android.Core.Platform
{
    public class DisplayService : IDisplayService
    {
        /// <summary>
        /// Values are clamped to 0..1, e.g. 1.4 becomes 1 and -0.2 becomes 0; dispose the result to
        /// restore the default.
        /// </summary>
        public IDisposable SetBrightness(float brightness)
        {
            // Windows measures display brightness in float (min == 0, max == 1f),
            // but Android uses an integer value between 0 and 255 as setting brightness property in
            // Android.Provider.Settings.System.SCREEN_BRIGHTNESS.
            // Please be aware that setting a brightness value for the general Android system display brightness
            // is no option as this can only get done with user interaction and permission on Android 6. This
            // manually grant permission can not be triggered from one app to setup.
            // As a workaround we are setting the window brightness here and we have to reset screen brightness manually to default value (float value -1).

            SetWindowBrightness(Math.Min(1, Math.Max(brightness, 0)));
            return new BrightnessAdjustmentSession();
        }

        private static void SetWindowBrightness(float brightnessOverride)
        {
            // Window attributes must be changed on the UI thread.
            MainThreadDispatcher.InvokeStatic(() =>
            {
                // The activity shown now, as the app tracks it (Maui's Platform.CurrentActivity is in its Android
                // build only).
                var window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity?.Window;
                if (window?.Attributes == null)
                {
                    return;
                }

                // A copy is assigned back because changing the fields of the existing attributes
                // does not take effect until they are set again.
                var windowAttributes = new WindowManagerLayoutParams();
                windowAttributes.CopyFrom(window.Attributes);
                windowAttributes.ScreenBrightness = brightnessOverride;
                window.Attributes = windowAttributes;
            });
        }

        private class BrightnessAdjustmentSession : IDisposable
        {
            public void Dispose()
            {
                // -1 tells the window to follow the system brightness again.
                SetWindowBrightness(-1);
            }
        }
    }
}
