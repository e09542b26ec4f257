/*
 * Gives a parents list row a disabled text colour, a left indent and a mandatory background. The
 * list binds Enabled, IndentWidth and Mandatory to these properties. Each setter applies its
 * change to the view at once.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Widget.Parents
{
    [Register("dorvaLin.android.core.views.widget.parents.ParentsListItemView")]
    public sealed class ParentsListItemView : TwoRowsListViewItem
    {
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;

                // Only the disabled case changes anything here; when the row is enabled, the
                // setter returns without touching the text colour.
                if (Enabled)
                {
                    return;
                }

                var mainTextView = FindViewById<TextView>(Resource.Id.itemMainText);

                mainTextView?.SetTextColor(DorvaLin.Core.Base.Resource.Colors.FieldWidgetDisabledText.ToAndroidColor());
            }
        }

        public int IndentWidth
        {
            get
            {
                return _indentWidth;
            }
            set
            {
                _indentWidth = value;

                // The indent is given in points and converted to pixels for the current context.
                // Only the left padding is replaced; the top, right and bottom padding stay as
                // they are.
                var padding = Context.ConvertPointsToPixels(_indentWidth);
                this.SetPadding(padding, PaddingTop, PaddingRight, PaddingBottom);
            }
        }

        public bool Mandatory
        {
            get
            {
                return _mandatory;
            }
            set
            {
                _mandatory = value;

                if (_mandatory)
                {
                    SetBackgroundResource(Resource.Drawable.MandatoryListWidgetItemBackground);
                }
                else
                {
                    // Clearing Mandatory restores the background captured in the constructor
                    // rather than clearing it, so the layout's own background comes back.
                    Background = _originalBackground;
                }
            }
        }

        public ParentsListItemView(Context context, IAttributeSet attrs) : base(context, attrs) 
        {
            // The background is captured here, before any Mandatory value is set, so that the
            // snapshot is the inflated one and not the mandatory drawable.
            _originalBackground = this.Background;
        }

        #region Private Fields

        private readonly Drawable _originalBackground;

        private int _indentWidth;
        
        private bool _mandatory;

        #endregion
    }
}
