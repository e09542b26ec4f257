/*
 * Edits a nullable DateTime through two label containers looked up by id in the constructor, one
 * for the date and one for the time. Each container gets its own value text, label text, picker
 * click command, action buttons, visibility and accessibility description, all bound to separate
 * view-model members. Caption and caption visibility go to the date container only. Field state,
 * sublabel text, icon and visibility are bound to both containers from the same members.
 * FillBindingSet adds the click, action-button and label bindings after the base set, and the
 * other overrides supply the per-container version of each binding step. A width change seen in
 * OnMeasure is passed to DrawProperly before the base measure runs.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Validation;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    /// <summary>
    /// Field view for the DateTimeField edit.
    /// </summary>
    [WidgetViewFor(typeof(DateTimeFieldViewModel), DSL.Model.Form.FormState.Edit, Framework.Form.FormStyle.Default)]
    public partial class DateTimeFieldEditView : BaseFieldEditView<DateTime?, DateTimeFieldViewModel>
    {
        /// <summary>
        /// Assigned only in the constructor. ValueLabelBinding and other steps read its child
        /// views, so the id must be present in the layout.
        /// </summary>
        private FieldValueAndLabelContainer DateValueLabelContainerView { get; }

        private FieldValueAndLabelContainer TimeValueLabelContainerView { get; }

        public LinearLayout DateTimeFieldContainer { get; set; }

        /// <summary>
        /// Pushes the value to both containers after the base, so the date and time parts follow
        /// the field's enabled state.
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                DateValueLabelContainerView.Enabled = value;
                TimeValueLabelContainerView.Enabled = value;
            }
        }

        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_DateTimeField_Edit;

        public DateTimeFieldEditView(Context context)
            : base(context)
        {
            DateValueLabelContainerView = FindViewById<FieldValueAndLabelContainer>(Resource.Id.DateValueLabelContainer);
            TimeValueLabelContainerView = FindViewById<FieldValueAndLabelContainer>(Resource.Id.TimeValueLabelContainer);
            DateTimeFieldContainer = FindViewById<LinearLayout>(Resource.Id.DateTimeFieldContainer);
        }

        /// <summary>
        /// Width offered in the previous measure pass. It starts at 0, so the first pass with a
        /// non-zero width always calls DrawProperly.
        /// </summary>
        private int _lastMeasuredWidth;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var measureWidth = MeasureSpec.GetSize(widthMeasureSpec);

            // Only a change in the offered width calls DrawProperly, and the mode part of the spec
            // is ignored. Measuring at 1080 and then at 1080 again calls it once; a later 720
            // calls it again. A first pass at 0 matches the initial value and calls nothing.
            if (measureWidth != _lastMeasuredWidth)
            {
                DrawProperly(measureWidth);
            }

            _lastMeasuredWidth = measureWidth;

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        /// <summary>
        /// True when the offered pixel width exceeds the field's minimum width. That minimum is
        /// defined in points and converted to pixels for this context before the comparison.
        /// </summary>
        private bool IsNewWidthLargerThanDateTimeFieldMinimum(int w)
        {
            return w > Context.ConvertPointsToPixels(DorvaLin.Core.Base.Resource.Dimensions.FieldDateTimeEditMinimumWidth);
        }

        /// <summary>
        /// Base bindings run first. The three helpers then add the date- and time-specific click,
        /// action-button and label bindings.
        /// </summary>
        protected override void FillBindingSet(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            base.FillBindingSet(set);

            FieldClickedBinding(set);
            ActionButtonsBinding(set);
            ValueLabelBinding(set);
        }

        private void FieldClickedBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            // OneTime: each picker command is read once at binding, so replacing it on the view
            // model later does not reach the container.
            set.Bind(DateValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.ShowDatePickerCommand).OneTime();
            set.Bind(TimeValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.ShowTimePickerCommand).OneTime();
        }

        private void ActionButtonsBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            // When the date container is null, neither container gets its action buttons bound.
            if (DateValueLabelContainerView == null)
            {
                return;
            }
            
            set.Bind(DateValueLabelContainerView).For(v => v.ActionButtons).To(vm => vm.DateActionButtons).OneWay();
            set.Bind(TimeValueLabelContainerView).For(v => v.ActionButtons).To(vm => vm.TimeActionButtons).OneWay();
        }

        private void ValueLabelBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            // One-way display strings. The editable values are bound separately, two-way, in
            // ValueBinding.
            set.Bind(DateValueLabelContainerView.ValueLabelView).For(v => v.Text).To(vm => vm.DateStringValue).OneWay();
            set.Bind(TimeValueLabelContainerView.ValueLabelView).For(v => v.Text).To(vm => vm.TimeStringValue).OneWay();
        }
        

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            // TwoWay: text changed in either container is written back to DateValue or TimeValue,
            // and view-model changes update the text.
            set.Bind(DateValueLabelContainerView.ValueView).For(v => v.Text).To(vm => vm.DateValue).TwoWay();
            set.Bind(TimeValueLabelContainerView.ValueView).For(v => v.Text).To(vm => vm.TimeValue).TwoWay();
        }

        protected override void CaptionBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            // Only the date container gets the title; the time container receives no caption from
            // this binding or from the visibility binding below.
            set.Bind(DateValueLabelContainerView).For(v => v.Caption).To(vm => vm.Title).OneWay();
        }

        protected override void CaptionIsVisibleBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            set.Bind(DateValueLabelContainerView).For(t => t.IsCaptionVisible).To(vm => vm.IsCaptionVisible).OneWay();
        }

        protected override void VisibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            base.VisibilityBinding(set);

            // Each part is shown or hidden on its own through the Visibility converter. For
            // example, with DateEditable true and TimeEditable false, only the date container
            // stays visible.
            set.Bind(DateValueLabelContainerView).For(t => t.Visibility).To(vm => vm.DateEditable).WithConversion("Visibility").OneWay();
            set.Bind(TimeValueLabelContainerView).For(t => t.Visibility).To(vm => vm.TimeEditable).WithConversion("Visibility").OneWay();
        }
        
        protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            // Both labels use the same AccessibilityId and differ only by the converter parameter,
            // _value_date or _value_time, so each part gets its own content description.
            set.Bind(DateValueLabelContainerView.ValueLabelView).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value_date").OneWay();
            set.Bind(TimeValueLabelContainerView.ValueLabelView).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value_time").OneWay();
        }

        protected override void FieldStateBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            // Both containers reflect the one field state, so they switch together.
            set.Bind(DateValueLabelContainerView).For(v => v.FieldState).To(vm => vm.FieldState).OneWay();
            set.Bind(TimeValueLabelContainerView).For(v => v.FieldState).To(vm => vm.FieldState).OneWay();
        }

        protected override void SublabelIconBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            // OneTime: the icon is set once at binding, and later SublabelIcon changes are not
            // applied.
            set.Bind(DateValueLabelContainerView.SublabelView.IconView).For("DrawableName").To(vm => vm.SublabelIcon).OneTime();
            set.Bind(TimeValueLabelContainerView.SublabelView.IconView).For("DrawableName").To(vm => vm.SublabelIcon).OneTime();
        }

        protected override void SublabelTextBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            set.Bind(DateValueLabelContainerView.SublabelView).For(v => v.Text).To(vm => vm.SublabelText).OneWay();
            set.Bind(TimeValueLabelContainerView.SublabelView).For(v => v.Text).To(vm => vm.SublabelText).OneWay();
        }

        protected override void SublabelVisibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, DateTimeFieldViewModel> set)
        {
            set.Bind(DateValueLabelContainerView.SublabelView).For(v => v.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility").OneWay();
            set.Bind(TimeValueLabelContainerView.SublabelView).For(v => v.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility").OneWay();
        }
    }
}
