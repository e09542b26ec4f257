/*
 * Exposes a native Android button through the cross-app button interface: shared page code toggles
 * its visibility, sets its caption text and assigns a command that each click runs while attached.
 */
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.CrossApp.Core.Pages.Controls;

namespace DorvaLin.Android.Core.Views.Controls.App
{
    [Register("dorvaLin.android.core.views.controls.app.AppLightButtonControl")]
    public class AppLightButtonControl : Button, ICrossAppButtonControl
    {
        public bool Visible
        {
            get
            {
                return Visibility == ViewStates.Visible;
            }
            set
            {
                // False maps to Gone rather than Invisible, so the hidden button releases its
                // layout space.
                Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public string Caption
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

        public ICommand Command { get; set; }

        public AppLightButtonControl(Context context) : base(context)
        {
        }

        public AppLightButtonControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Subscribed here and removed on detach, so repeated attach cycles never stack
            // handlers.
            Click += OnButtonClick;
        }

        private void OnButtonClick(object sender, System.EventArgs e)
        {
            // Runs with a null argument; nothing happens while Command is unset.
            Command?.Execute(null);
        }

        protected override void OnDetachedFromWindow()
        {
            Click -= OnButtonClick;
            base.OnDetachedFromWindow();
        }
    }
}
