/*
 * An empty view whose height is set through a cross-platform dimension and whose width fills
 * whatever size the parent offers.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Android.Core.Views.Controls.Standard
{
    public class SpacerControl : View, ICrossSpacerControl
    {
        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        CrossDimension _height = CrossDimension.Zero;

        public SpacerControl(Context context) : base(context)
        {

        }

        public CrossDimension Height
        {
            get { return _height; }
            set
            {
                _height = value;
                // A new height only takes effect on the next measure pass, so a layout is
                // requested.
                RequestLayout();
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The width spec's size is used as-is whatever its mode, and the height is converted
            // from the dimension using this view's context.
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), Height.ToNativeDimension(Context));
        }
    }
}
