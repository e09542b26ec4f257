/*
 * Navigation bar title that reuses ParentCenteredTextView and tints its right icon with the same
 * color as the navigation bar buttons.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Android.Core.Views.Layout;

[Register("dorvaLin.android.core.views.layout.NavigationBarTitleView")]
public class NavigationBarTitleView : ParentCenteredTextView
{
    protected override Color? RightIconTintColor => Colors.NavigationBarButtonIconTintColor;

    public NavigationBarTitleView(Context context, IAttributeSet attrs)
        : base(context, attrs)
    {
    }
}
