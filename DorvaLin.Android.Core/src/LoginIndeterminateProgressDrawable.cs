/*
 * Draws an indeterminate horizontal progress bar. A track colour fills the bounds, and two
 * accent-coloured bars slide across it, each moved and resized by its own pair of path-based
 * interpolators. The drawable has no timer: Draw reads the current Level (0–10000) as the
 * animation position, so the host must step the level to make it move. The colours and
 * interpolators are fixed in the constructor, and Opacity is derived from the two colours' alpha.
 */
using System;
using Android.Views.Animations;
using AndroidX.Core.View.Animation;
using DorvaLin.Android.Core.Util;

/// <summary>
/// Adapted from material indeterminate progress drawable:
/// https://android.googlesource.com/platform/frameworks/support/+/a00ce84/v4/java/android/support/v4/widget/ContentLoadingProgressBar.java
/// https://android.googlesource.com/platform/frameworks/support/+/48ea91b/design/src/android/support/design/widget/ProgressBarUtils.java#78
/// </summary>
public class LoginIndeterminateProgressDrawable : Android.Graphics.Drawables.Drawable
{
    private readonly Android.Graphics.Paint _paint = new Android.Graphics.Paint(Android.Graphics.PaintFlags.AntiAlias);
    private readonly Android.Graphics.RectF _rect2 = new Android.Graphics.RectF();
    private readonly Android.Graphics.RectF _rect1 = new Android.Graphics.RectF();

    private readonly Android.Graphics.Color _trackColor;
    private readonly Android.Graphics.Color _accentColor;
    private readonly IInterpolator _translateInterpolator1;
    private readonly IInterpolator _scaleInterpolator1;
    private readonly IInterpolator _translateInterpolator2;
    private readonly IInterpolator _scaleInterpolator2;

    public LoginIndeterminateProgressDrawable()
    {
        _translateInterpolator1 = CreateTranslateInterpolator1();
        _scaleInterpolator1 = CreateScaleInterpolator1();
        _translateInterpolator2 = CreateTranslateInterpolator2();
        _scaleInterpolator2 = CreateScaleInterpolator2();

        _accentColor = DorvaLin.Core.Base.Resource.Colors.LoadingIndicatorBarColor.ToAndroidColor();
        _trackColor = DorvaLin.Core.Base.Resource.Colors.LoadingIndicatorBackgroundColor.ToAndroidColor();
    }

    /// <summary>
    /// The path maps input fraction (x) to output (y) from (0,0) to (1,1); this one holds output 0
    /// until input 0.2, then rises.
    /// </summary>
    private IInterpolator CreateTranslateInterpolator1()
    {
        var path = new Android.Graphics.Path();
        path.MoveTo(0f, 0f);
        path.LineTo(0.2f, 0f);
        path.CubicTo(0.39583334f, 0f, 0.47484508f, 0.20679761f, 0.59166664f, 0.41708294f);
        path.CubicTo(0.715161f, 0.6393796f, 0.81625f, 0.9745569f, 1f, 1f);
        return PathInterpolatorCompat.Create(path);
    }

    /// <summary>
    /// Output stays 0 until input 0.3665, passes (0.68325, 0.5), then climbs to 1.
    /// </summary>
    private IInterpolator CreateScaleInterpolator1()
    {
        var path = new Android.Graphics.Path();
        path.MoveTo(0f, 0f);
        path.LineTo(0.3665f, 0f);
        path.CubicTo(0.4725262f, 0.06240991f, 0.6154161f, 0.5f, 0.68325f, 0.5f);
        path.CubicTo(0.7547506f, 0.5f, 0.7572583f, 0.8145101f, 1f, 1f);
        return PathInterpolatorCompat.Create(path);
    }

    private IInterpolator CreateTranslateInterpolator2()
    {
        var path = new Android.Graphics.Path();
        path.MoveTo(0f, 0f);
        path.CubicTo(0.0375f, 0f, 0.12876461f, 0.0895381f, 0.25f, 0.21855351f);
        path.CubicTo(0.32241032f, 0.2956106f, 0.43666667f, 0.41759142f, 0.48333332f, 0.48982617f);
        path.CubicTo(0.69f, 0.80972296f, 0.79333335f, 0.95001614f, 1f, 1f);
        return PathInterpolatorCompat.Create(path);
    }

    private IInterpolator CreateScaleInterpolator2()
    {
        var path = new Android.Graphics.Path();
        path.MoveTo(0f, 0f);
        path.CubicTo(0.06834272f, 0.019925667f, 0.19220331f, 0.15855429f, 0.33333334f, 0.3492616f);
        path.CubicTo(0.38410434f, 0.41477913f, 0.5494579f, 0.6813603f, 0.6666667f, 0.68279964f);
        path.CubicTo(0.75258625f, 0.6817962f, 0.73725396f, 0.8788962f, 1f, 1f);
        return PathInterpolatorCompat.Create(path);
    }

    public override void Draw(Android.Graphics.Canvas canvas)
    {
        // Level runs 0–10000, so input is the fraction 0..1 fed to all four interpolators.
        var input = this.Level / 10000f;
        canvas.DrawColor(_trackColor);
        int width = this.Bounds.Width();
        int height = this.Bounds.Height();
        canvas.Save();
        // After centring and scaling, the bounds' width spans -180 to 180 drawing units, so the
        // bar constants below do not depend on pixel width; height stays unscaled.
        canvas.Translate(width / 2f, 0);
        canvas.Scale(width / 360f, 1);
        _paint.Color = _accentColor;
        DrawRect2(canvas, height, input);
        DrawRect1(canvas, height, input);
        canvas.Restore();
    }

    private void DrawRect2(Android.Graphics.Canvas canvas, int height, float input)
    {
        // The saved count lets RestoreToCount undo this bar's translation, so it does not shift
        // the next bar drawn.
        int saveCount = canvas.Save();
        float value = _translateInterpolator2.GetInterpolation(input);
        // The centre moves from -197.6 at output 0 to 422.6 at output 1, from past the left edge
        // to past the right edge of the -180..180 range.
        canvas.Translate(-197.6f + value * 620.2f, 0);
        value = _scaleInterpolator2.GetInterpolation(input);
        // The width factor peaks at scale output 0.5 and falls off linearly: output 0 or 1 gives
        // 0.1 (half-width 14.4 units), and output 0.5 gives about 0.91 (half-width about 131
        // units).
        float translate = 1.6199005f * -Math.Abs(value - 0.5f) + 0.90995026f;
        _rect2.Set(-(144f * translate), 0, 144f * translate, height);
        canvas.DrawRect(_rect2, _paint);
        canvas.RestoreToCount(saveCount);
    }

    private void DrawRect1(Android.Graphics.Canvas canvas, int height, float input)
    {
        var saveCount = canvas.Save();
        float value = _translateInterpolator1.GetInterpolation(input);
        // The centre goes from -522.6 to 199.6, so this bar starts further off-screen than the
        // other.
        canvas.Translate(-522.6f + value * 722.2f, 0);
        value = _scaleInterpolator1?.GetInterpolation(input) ?? 0f;
        // Same shape with other constants: 0.1 at output 0 or 1 (half-width 14.4), about 0.827 at
        // 0.5 (half-width about 119).
        float translate = 1.4536984f * -Math.Abs(value - 0.5f) + 0.8268492f;
        _rect1.Set(-(144f * translate), 0, 144f * translate, height);
        canvas.DrawRect(_rect1, _paint);
        canvas.RestoreToCount(saveCount);
    }

    public override void SetAlpha(int alpha)
    {
        // do nothing
    }

    public override void SetColorFilter(Android.Graphics.ColorFilter colorFilter)
    {
        // Only the bar paint receives the filter; the track is drawn with DrawColor and is
        // unaffected.
        _paint.SetColorFilter(colorFilter);
    }

    public override int Opacity
    {
        get { return GetOpacity(); }
    }

    private int GetOpacity()
    {
        // Alpha is the top byte of the ARGB colour value.
        int trackAlpha = ((int)_trackColor >> 24) & 0xFF;
        int accentAlpha = ((int)_accentColor >> 24) & 0xFF;
        // The result is Opaque only when both colours are fully opaque and Transparent only when
        // both are fully transparent; every other mix is Translucent.
        if (trackAlpha == 0)
        {
            return accentAlpha == 0 ?
                (int)Android.Graphics.Format.Transparent :
                (int)Android.Graphics.Format.Translucent;
        }
        else if (trackAlpha == 255)
        {
            return accentAlpha == 255 ?
                (int)Android.Graphics.Format.Opaque :
                (int)Android.Graphics.Format.Translucent;
        }
        else
        {
            return (int)Android.Graphics.Format.Translucent;
        }
    }
}
