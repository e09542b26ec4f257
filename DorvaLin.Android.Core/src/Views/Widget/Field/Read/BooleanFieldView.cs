/*
 * Shows a boolean field read-only as a checkbox icon beside the field title, with the value
 * coloured through the background. The overrides give the presenter layout and mark the title view
 * as the main value and the icon as its decoration. Binding pushes the view model's Value into
 * Checked, whose setter redraws the icon. The title text, its visibility and the accessibility
 * descriptions of both child views are bound straight from the view model.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
    /// <summary>
    /// View that presents the value of <see cref="BooleanFieldViewModel"/>
    /// with an icon representing boolean value and field title.
    /// </summary>
    /// <seealso cref="BaseFieldReadView{TViewModel}" />
    [WidgetViewFor(typeof(BooleanFieldViewModel))]
    public sealed class BooleanFieldView : BaseFieldReadView<BooleanFieldViewModel>
    {
        /// <summary>
        /// Found once in the constructor and used for the accessibility description binding; the
        /// icon itself is redrawn through a fresh lookup in UpdateIcon.
        /// </summary>
        private readonly ImageView _checkboxView;
        private readonly TextView _titleView;
        /// <summary>
        /// Null means the field has no value; null and false both draw the unchecked icon.
        /// </summary>
        private bool? _checked;

        /// <summary>
        /// Returns true because the presenter shows Title in its own text view (see ValueBinding).
        /// </summary>
        protected override bool TitleDisabled
        {
            get { return true; }
        }

        protected override int ValuePresenterLayoutId
        {
            get { return Resource.Layout.Widget_Field_Read_Presenter_Boolean; }
        }

        protected override bool ValuePresenterInline
        {
            get { return true; }
        }

        protected override int? ValuePresenterMainValueChildViewId
        {
            get { return Resource.Id.booleanFieldWidgetTitle; }
        }

        protected override int? ValuePresenterMainValueDecorationChildViewId
        {
            get { return Resource.Id.booleanFieldWidgetCheckbox; }
        }

        protected override FieldValueColoring ValueColoring
        {
            get { return FieldValueColoring.Background; }
        }

        /// <summary>
        /// Binding target for the view model's Value; the setter reruns UpdateIcon on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool? Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                UpdateIcon();
            }
        }

        public BooleanFieldView(Context context)
            : base(context)
        {
            // Both lookups run after the base constructor and expect the presenter layout's child
            // views to be in place by then.
            _checkboxView = FindViewById<ImageView>(Resource.Id.booleanFieldWidgetCheckbox);
            _titleView = FindViewById<TextView>(Resource.Id.booleanFieldWidgetTitle);
        }

        protected override void ValueBinding(
            MvxFluentBindingDescriptionSet<BaseFieldReadView, BooleanFieldViewModel> set)
        {
            set.Bind<BooleanFieldView>(this).For(view => view.Checked).To(vm => vm.Value).OneWay();
            set.Bind(_titleView).For(view => view.Text).To(vm => vm.Title).OneWay();
            // The "Visibility" converter turns IsCaptionVisible into a view visibility, so only
            // the title can be hidden and the icon stays.
            set.Bind(_titleView).For(view => view.Visibility)
                .To(vm => vm.IsCaptionVisible).WithConversion("Visibility").OneWay();
        }

        protected override void ValueAccessibilityBinding(
            MvxFluentBindingDescriptionSet<BaseFieldReadView, BooleanFieldViewModel> set)
        {
            // Both descriptions come from the same AccessibilityId with different suffixes, so the
            // icon and the title can be told apart.
            set.Bind(_checkboxView).For("ContentDescription")
                .To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
            set.Bind(_titleView).For("ContentDescription")
                .To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_label").OneWay();
        }

        private void UpdateIcon()
        {
            var checkboxView = FindViewById<ImageView>(Resource.Id.booleanFieldWidgetCheckbox);
            // Only an explicit true picks the checkmark; null falls through to the unchecked icon.
            var iconName = Checked == true ? "control_checkmark" : "control_checkbox_unchecked";

            // The null-conditional calls leave the icon unchanged, without throwing, when the view
            // or Context is missing.
            checkboxView?.SetImageDrawable(Context?.GetDrawable(iconName));
        }

        /// <summary>
        /// Only the title text takes the foreground colour; the icon is not tinted.
        /// </summary>
        protected override void SetValueForegroundColor(Color foregroundColor)
        {
            _titleView.SetTextColor(foregroundColor);
        }
    }
}
