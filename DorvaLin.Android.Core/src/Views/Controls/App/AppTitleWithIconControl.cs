/*
 * Horizontal layout that shows an icon and a title, using child views found by id when the control
 * is attached. Icon and Text store their values and push them to the children only once those
 * children have been found. Values set before attach are applied in OnAttachedToWindow.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.CrossApp.Core.Pages.Controls;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Views.Controls.App
{
    /// <summary>
    /// Registers the Java class name used to reference this view from layouts.
    /// </summary>
    [global::Android.Runtime.Register("dorvaLin.android.core.views.controls.app.TitleWithIconControl")]
    public class AppTitleWithIconControl : LinearLayout, ICrossAppTitleWithIconControl
    {
        private ImageView _iconView;
        private TextView _labelView;

        private ICrossImage _icon;
        private string _text;



        #region Public properties

        public bool Visible { get => Visibility == ViewStates.Visible; set => Visibility = value ? ViewStates.Visible : ViewStates.Gone; }


        public ICrossImage Icon
        {
            get => _icon;
            set
            {
                _icon = value;

                // Before attach the icon is only stored; OnAttachedToWindow applies it once the
                // image view is found.
                if (_iconView != null)
                {
                    _icon.SetToImageView(_iconView);
                }
            }
        }


        public string Text
        {
            get => _text;
            set
            {
                _text = value;

                if (_labelView != null)
                {
                    _labelView.Text = _text;
                }
            }
        }

        #endregion


        #region Construction and destruction

        public AppTitleWithIconControl(Context context) : base(context) { Init(); }


        public AppTitleWithIconControl(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }


        private void Init()
        {
            Orientation = Orientation.Horizontal;
        }

        #endregion


        #region View lifecycle

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // The children come from this layout's inflated content; a missing label id leaves the
            // title unset.
            _iconView     = FindViewById<ImageView>(Resource.Id.AppControlTitleWithIconIcon);
            _labelView    = FindViewById<TextView>(Resource.Id.AppControlTitleWithIconTitle);

            // A null icon leaves the image view as it is.
            _icon?.SetToImageView(_iconView);

            if (_labelView != null)
            {
                _labelView.Text = Text;
            }
        }

        #endregion
    }
}
