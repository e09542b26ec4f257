/*
 * Presents a tappable text link inside a FrameLayout whose inner TextView comes from layout
 * inflation, and forwards taps to a bound command. The caption is cached so it can be set before
 * the inner view exists; the view is looked up on the first attach to the window, when the cached
 * caption and the link colour selector are applied. The click handler is added on each attach and
 * removed on each detach, keeping one subscription while attached.
 */
using System.Windows.Input;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using DorvaLin.CrossApp.Core.Pages.Controls;

namespace DorvaLin.Android.Core.Views.Controls.App
{
    [Register("dorvaLin.android.core.views.controls.app.AppLinkControl")]
    public class AppLinkControl : FrameLayout, ICrossAppLinkControl
    {
        private TextView _textView;
        private string _caption;

        public bool Visible
        {
            get
            {
                return Visibility == ViewStates.Visible;
            }
            set
            {
                Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                _caption = value;

                if (_textView != null)
                    _textView.Text = _caption;
            }
        }

        public ICommand Command { get; set; }

        public AppLinkControl(Context context) : base(context)
        {
        }

        public AppLinkControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Lookup runs once; later attaches reuse the view found here.
            if (_textView == null)
            {
                _textView = FindViewById<TextView>(Resource.Id.AppControlLink);
                _textView.Text = Caption;

                var textColor = ContextCompat.GetColorStateList(Context, Resource.Color.AppControlsLinkButtonSelector);
                _textView.SetTextColor(textColor);
            }

            _textView.Click += OnTextViewClick;
        }

        private void OnTextViewClick(object sender, System.EventArgs e)
        {
            // The command gets a null parameter; with no command set, taps do nothing.
            Command?.Execute(null);
        }

        protected override void OnDetachedFromWindow()
        {
            if (_textView != null)
                _textView.Click -= OnTextViewClick;

            base.OnDetachedFromWindow();
        }
    }
}
