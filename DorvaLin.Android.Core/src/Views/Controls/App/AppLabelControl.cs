/*
 * Exposes an Android TextView through the cross-platform label interface, converting colours and
 * fonts between the shared types and native ones. The Register attribute gives the class a fixed
 * Java name so layout XML can refer to it, and the attribute-set constructor serves that inflation
 * path.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.CrossApp.Core.Pages.Controls;

namespace DorvaLin.Android.Core.Views.Controls.App
{
    [Register("dorvaLin.android.core.views.controls.app.AppLabelControl")]
    public class AppLabelControl : TextView, ICrossAppLabelControl
    {
        private CrossFont _font;

        public bool Visible
        {
            get
            {
                return Visibility == ViewStates.Visible;
            }
            set
            {
                // Hidden labels use Gone, so they take no layout space; a view set to Invisible
                // elsewhere also reads back as not visible.
                Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public Color TextColor
        {
            get
            {
                return new global::Android.Graphics.Color(CurrentTextColor).ToCrossColor();
            }
            set
            {
                SetTextColor(value.ToAndroidColor());
            }
        }

        public CrossFont Font
        {
            get
            {
                return _font;
            }
            set
            {
                // Size is applied in density-independent units and the style is layered onto the
                // current typeface, so its family is kept.
                _font = value;

                SetTextSize(ComplexUnitType.Dip, (float)value.Size);
                SetTypeface(Typeface, value.Style.ToNativeFontStyle());
            }
        }

        public AppLabelControl(Context context) : base(context)
        {
        }

        public AppLabelControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Explicit implementation routes the interface text straight to the native Text property.
        /// </summary>
        string ICrossAppLabelControl.Text
        {
            get
            {
                return Text;
            }
            set
            {
                Text = value;
            }
        }
    }
}
