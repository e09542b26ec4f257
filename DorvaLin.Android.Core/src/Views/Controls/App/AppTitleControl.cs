/*
 * Text view used as the app title control; Visible maps to shown or gone, and the cross-platform
 * Text maps to the view's own text.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.CrossApp.Core.Pages.Controls;

namespace DorvaLin.Android.Core.Views.Controls.App
{
    /// <summary>
    /// Fixes the Java class name, so layouts can refer to this view by it.
    /// </summary>
    [global::Android.Runtime.Register("dorvaLin.android.core.views.controls.app.AppTitleControl")]
    public class AppTitleControl : TextView, ICrossAppTitleControl
    {
        public bool Visible { get => Visibility == ViewStates.Visible; set => Visibility = value ? ViewStates.Visible : ViewStates.Gone; }


        public AppTitleControl(Context context) : base(context)
        {
        }


        public AppTitleControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }


        string ICrossAppTitleControl.Text { get => Text; set => Text = value; }
    }
}
