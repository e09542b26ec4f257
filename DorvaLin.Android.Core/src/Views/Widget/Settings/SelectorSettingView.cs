/*
 * Shows a setting row with an optional caption and a value label inflated from a layout resource.
 * SetBindings wires the caption, the value text and tap handling to a selector view model, and
 * detaching from the window clears those bindings.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.CrossApp.Core.Modules.Widgets.Settings;

namespace DorvaLin.Android.Core.Views.Widget.Settings
{
    /// <summary>
    /// Registers the Java-side class name, which layout XML uses to create this view.
    /// </summary>
    [Register ("dorvaLin.android.core.views.widget.settings.SelectorSettingView")]
    public class SelectorSettingView : RelativeLayout, IBindingOwnerView
    {
        #region IBindingOwnerView implementation

        string _caption;

        public IMvxBindingContext BindingContext { get; set; }

        public string Caption
        {
            get { return _caption; }
            set
            {
                // When the old and new captions are both null or empty, nothing is touched, so the
                // label keeps the text and visibility the inflated layout gave it.
                if (string.IsNullOrEmpty (_caption) && string.IsNullOrEmpty (value))
                {
                    return;
                }
                _caption = value;
                var captionLabel = FindViewById<TextView> (Resource.Id.Caption);
                if (captionLabel != null)
                {
                    captionLabel.Text = value;
                    // An empty caption collapses the label with Gone, so it takes no space in the
                    // layout.
                    captionLabel.Visibility = string.IsNullOrEmpty (value) ? ViewStates.Gone : ViewStates.Visible;
                }
            }
        }

        #endregion

        public SelectorSettingView (Context context, IAttributeSet attrs) : base (context, attrs)
        {
            // Passing this as the root attaches the inflated children to this view, so the later
            // FindViewById calls for Caption and ValueLabel can find them.
            Inflate (Context, Resource.Layout.Widget_Fake_Suggestion_Field, this);
        }

        public void SetBindings (ISelectorSettingViewModel viewModel)
        {
            BindingContext = new MvxBindingContext (viewModel);

            var valueLabel = FindViewById<TextView> (Resource.Id.ValueLabel);

            var set = this.CreateBindingSet<SelectorSettingView, ISelectorSettingViewModel> ();

            set.Bind (valueLabel).For (view => view.Text).To (vm => vm.DisplayValue);
            set.Bind (this).For (view => view.Caption).To (vm => vm.Caption).OneWay ();
            // Binding to Click runs SelectCommand when the row is tapped.
            set.Bind (this).For ("Click").To (vm => vm.SelectCommand).OneWay ();

            set.Apply ();
        }

        protected override void OnDetachedFromWindow()
        {
            // BindingContext stays null if SetBindings was never called.
            if (BindingContext != null)
            {
                BindingContext.ClearAllBindings ();
            }

            base.OnDetachedFromWindow();
        }
    }
}
