/*
 * Shows a text field's unformatted text as a read-only preview in a single TextView, inflated from
 * a layout resource and capped at a number of visible lines. GetContentView inflates that TextView
 * once and caches it in _valueView, and the binding overrides attach to that cached instance. The
 * text and the visible row count flow one way from the view model, and the accessibility
 * description is derived from the accessibility id.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
    public class PlainPreviewTextFieldEditView : TextFieldEditView
    {
        // ============================================================================================================
        // Constants
        // ============================================================================================================
        private const int DEFAULT_VISIBLE_ROWS = 5;

        // ============================================================================================================
        // Fields
        // ============================================================================================================
        private TextView _valueView;
        /// <summary>
        /// Null means no row count was given, and the setter then falls back to
        /// DEFAULT_VISIBLE_ROWS: null gives 5 lines, while 3 gives 3.
        /// </summary>
        private int? _visibleRows;

        // ============================================================================================================
        // Properties
        // ============================================================================================================
        public int? VisibleRows
        {
            get { return _visibleRows; }
            set
            {
                _visibleRows = value;

                // The null-conditional skips the call while the TextView has not been inflated
                // yet, so a value set before GetContentView is only stored.
                _valueView?.SetMaxLines(_visibleRows ?? DEFAULT_VISIBLE_ROWS);
            }
        }


        // ============================================================================================================
        // Constructors
        // ============================================================================================================
        public PlainPreviewTextFieldEditView(Context context) : base(context)
        {
        }

        // ============================================================================================================
        // TextFieldEditView
        // ============================================================================================================
        protected override View GetContentView()
        {
            // Inflates on the first call and returns the cached view afterwards. The root argument
            // is null, so the inflated view is not attached to a parent here.
            return _valueView ?? (_valueView = LayoutInflater.Inflate(Resource.Layout.Widget_Field_PlainTextPreviewContent_Edit, null) as TextView);
        }

        protected override void SetContentBindings(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TextFieldEditView, TextFieldViewModel> set)
        {
            set.Bind(this).For(view => view.VisibleRows).To(vm => vm.VisibleRows).OneWay();
            // One-way only: the preview displays UnformattedText but never writes back to it.
            set.Bind(_valueView).For(view => view.Text).To(vm => vm.UnformattedText).OneWay();
        }

        protected override void SetAccessibilityBindings(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<TextFieldEditView, TextFieldViewModel> set)
        {
            base.SetAccessibilityBindings(set);

            // The inner view has no value property, so it is described by the widget's accessibility id with a suffix.
            set.Bind(_valueView).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
        }
    }
}
