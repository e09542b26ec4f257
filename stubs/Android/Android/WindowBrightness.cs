// Stand-in for the Android host API: a window's brightness override (WindowManager.LayoutParams.screenBrightness,
// -1 = follow the system) and copying a window's attributes into new ones before they are set again.
namespace Android.Views
{
    public partial class WindowManagerLayoutParams
    {
        const float BrightnessOverrideNone = -1f;

        public float ScreenBrightness { get; set; } = BrightnessOverrideNone;

        // Copies the other attributes into these; returns whether anything changed (1) or not (0).
        public int CopyFrom(WindowManagerLayoutParams o)
        {
            bool changed = Width != o.Width || Height != o.Height || Flags != o.Flags || Gravity != o.Gravity
                || WindowAnimations != o.WindowAnimations || HorizontalMargin != o.HorizontalMargin
                || VerticalMargin != o.VerticalMargin || ScreenBrightness != o.ScreenBrightness;
            Width = o.Width;
            Height = o.Height;
            Flags = o.Flags;
            Gravity = o.Gravity;
            WindowAnimations = o.WindowAnimations;
            HorizontalMargin = o.HorizontalMargin;
            VerticalMargin = o.VerticalMargin;
            ScreenBrightness = o.ScreenBrightness;
            return changed ? 1 : 0;
        }
    }
}
