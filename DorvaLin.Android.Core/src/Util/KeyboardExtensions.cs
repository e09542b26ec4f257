/*
 * Shows and hides the Android soft keyboard through the system InputMethodManager. Showing is
 * skipped when the configuration reports a hardware keyboard; hiding needs a window token, taken
 * from a view or, for HideKeyboardOnMainWindow, resolved from an Activity's focused view or its
 * content view. Null views, contexts and tokens make the calls do nothing.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;

namespace DorvaLin.Android.Core.Util
{
    public static class KeyboardExtensions
    {
        public static void ShowKeyboard(this View view, ShowFlags showFlags = ShowFlags.None)
        {
            var context = view?.Context;
            if (context == null)
            {
                return;
            }
            // IsHardwareKeyboardConnected also returns true when resources are unavailable, so in
            // that case the keyboard is not shown.
            if (IsHardwareKeyboardConnected(context))
            {
                return;
            }
            context.GetInputMethodManager().ShowSoftInput(view, showFlags);
        }

        public static void ClearKeyboardFocus(this View view)
        {
            if (view == null)
            {
                return;
            }
            // Focus is cleared before hiding; the hide uses the view's own window token.
            view.ClearFocus();
            HideKeyboardOnWindow(view.Context, view.WindowToken);
        }

        public static void ClearKeyboardFocusOnWindowFromView(this View viewOnWindow)
        {
            // FocusedChild is the root's direct child that has or contains focus; clearing it
            // hides the keyboard for that window.
            var viewGroup = viewOnWindow?.RootView as ViewGroup;
            var focusedChild = viewGroup?.FocusedChild;
            if (focusedChild == null)
            {
                return;
            }
            focusedChild.ClearKeyboardFocus();
        }

        public static void HideKeyboardOnMainWindow(this Context context)
        {
            if (TryResolveMainWindowToken(context, out var windowToken))
            {
                HideKeyboardOnWindow(context, windowToken);
            }
        }

        public static void HideKeyboardOnWindow(this Context context, IBinder windowToken)
        {
            if (context == null || windowToken == null)
            {
                return;
            }
            context.GetInputMethodManager().HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
        }

        private static bool TryResolveMainWindowToken(Context context, out IBinder windowToken)
        {
            windowToken = null;
            // Only an Activity has a window to look up; any other context yields no token.
            if (!(context is Activity mainActivity))
            {
                return false;
            }

            windowToken = mainActivity.Window?.CurrentFocus?.WindowToken;
            if (windowToken == null)
            {
                // Falls back to the content view's token when nothing in the window has focus.
                windowToken = mainActivity.FindViewById(global::Android.Resource.Id.Content)?.WindowToken;
            }

            return windowToken != null;
        }

        private static bool IsHardwareKeyboardConnected(Context context)
        {
            var resources = context.Resources;
            if (resources == null)
            {
                return true;
            }
            // A null Configuration also compares unequal to Nokeys and counts as connected.
            return resources.Configuration?.Keyboard != global::Android.Content.Res.KeyboardType.Nokeys;
        }

        private static InputMethodManager GetInputMethodManager(this Context context)
        {
            // GetSystemService returns a Java object, so JavaCast is needed to get the managed
            // InputMethodManager.
            return context.GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>();
        }
    }
}
