/*
 * Edits a date-time field through two tappable label containers, one for the date and one for the
 * time, both found in the inflated edit layout. The binding overrides add to the set built by
 * BaseFieldEditView. They route each container's click command, value text, action buttons, state,
 * sublabel and accessibility text to the matching date or time members of DateTimeFieldViewModel,
 * while caption properties go to the date container only. OnMeasure remembers the last width so
 * that DrawProperly runs only when the available width changes. Enabled is passed on to both
 * containers.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field.Edit;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Android.Core.Views.Widget.Field.DateTimes
{
    [WidgetViewFor(typeof(DateTimeFieldViewModel), FormState.Edit, FormStyle.Default)]
    public partial class DateTimeFieldEditView : BaseFieldEditView<DateTimeFieldViewModel>
    {
        /// <summary>
        /// Width from the previous measure pass; it starts at 0, so a first pass with width 0 does
        /// not call DrawProperly.
        /// </summary>
        private int _lastMeasuredWidth;

        private FieldValueAndLabelContainer DateValueLabelContainerView { get; }
        private FieldValueAndLabelContainer TimeValueLabelContainerView { get; }

        public LinearLayout DateTimeFieldContainer { get; set; }

        /// <summary>
        /// Setting Enabled also sets it on both containers, so they follow the field's enabled
        /// state.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                DateValueLabelContainerView.Enabled = value;
                TimeValueLabelContainerView.Enabled = value;
            }
        }

        /// <summary>
        /// As an auto-property initializer, this value is set before the base constructor runs, so
        /// it is already readable during base construction.
        /// </summary>
        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_DateTimeField_Edit;

        public DateTimeFieldEditView(Context context) : base(context)
        {
            // These lookups run after the base constructor, so the layout must be in place by
            // then; an id missing from the layout makes FindViewById return null.
            DateValueLabelContainerView = FindViewById<FieldValueAndLabelContainer>(Resource.Id.DateValueLabelContainer);
            TimeValueLabelContainerView = FindViewById<FieldValueAndLabelContainer>(Resource.Id.TimeValueLabelContainer);
            DateTimeFieldContainer = FindViewById<LinearLayout>(Resource.Id.DateTimeFieldContainer);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var frameWidth = MeasureSpec.GetSize(widthMeasureSpec);

            // For example, passes at 1080, 1080 and then 720 pixels call DrawProperly twice, first
            // for 1080 and then for 720; a repeated width skips it.
            if (frameWidth != _lastMeasuredWidth)
            {
                DrawProperly(frameWidth);
            }

            _lastMeasuredWidth = frameWidth;

            base.OnMeasure (widthMeasureSpec, heightMeasureSpec);
        }

        /// <summary>
        /// The comparison is strict against the minimum converted from points to pixels, so a width
        /// exactly at the minimum returns false.
        /// </summary>
        private bool IsNewWidthLargerThanDateTimeFieldMinimum(int w) => w > Context.ConvertPointsToPixels(Dimensions.FieldDateTimeEditMinimumWidth);

        protected override void FillBindingSet(MvxFluentBindingDescriptionSet<BaseFieldEditView, DateTimeFieldViewModel> set)
        {
            base.FillBindingSet(set);
            FieldClickedBinding(set);
            HasValueBinding(set);
            ActionButtonsBinding(set);
            ValueLabelBinding(set);
        }

        private void FieldClickedBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, DateTimeFieldViewModel> set)
        {
            // OneTime binds each command once, so if the command property is replaced on the view
            // model later, the containers do not pick it up.
            set.Bind(DateValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.ShowDatePickerCommand).OneTime();
            set.Bind(TimeValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.ShowTimePickerCommand).OneTime();
        }

        private void HasValueBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, DateTimeFieldViewModel> set)
        {
            set.Bind(DateValueLabelContainerView).For(v => v.HasValue).To(vm => vm.HasValue).OneWay();
            set.Bind(TimeValueLabelContainerView).For(v => v.HasValue).To(vm => vm.HasValue).OneWay();
        }
        
        private void ActionButtonsBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, DateTimeFieldViewModel> set)
        {
            // Both action-button bindings are skipped when the date container was not found in the
            // layout.
            if (DateValueLabelContainerView == null) return;

            set.Bind(DateValueLabelContainerView).For(v => v.ActionButtons).To(vm => vm.DateActionButtons).OneWay();
            set.Bind(TimeValueLabelContainerView).For(v => v.ActionButtons).To(vm => vm.TimeActionButtons).OneWay();
        }

        private void ValueLabelBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, DateTimeFieldViewModel> set)
        {
            // The visible values come from separate date and time strings rather than from one
            // field value.
            set.Bind(DateValueLabelContainerView.ValueLabelView).For(v => v.Text).To(vm => vm.DateStringValue).OneWay();
            set.Bind(TimeValueLabelContainerView.ValueLabelView).For(v => v.Text).To(vm => vm.TimeStringValue).OneWay();
        }

        /// <summary>
        /// Left empty and without a base call, so no single value binding is made; the values reach
        /// the screen through ValueLabelBinding instead.
        /// </summary>
        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, DateTimeFieldViewModel> set)
        {
        }

        protected override void CaptionBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, DateTimeFieldViewModel> set)
        {
            // Only the date container gets the caption and its visibility; the time container gets
            // neither.
            set.Bind(DateValueLabelContainerView).For(v => v.Caption).To(vm => vm.Title).OneWay();
        }

        protected override void CaptionIsVisibleBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, DateTimeFieldViewModel> set)
        {
            set.Bind(DateValueLabelContainerView).For(t => t.IsCaptionVisibleByDefinition).To(vm => vm.IsCaptionVisible).OneWay();
        }

        protected override void VisibilityBinding(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<DorvaLin.Android.Core.Views.Widget.Field.Edit.BaseFieldEditView, DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.DateTimeFieldViewModel> set)
        {
            base.VisibilityBinding(set);
            // DateEditable and TimeEditable hide each container separately, so a field can show
            // only the date or only the time.
            set.Bind(DateValueLabelContainerView).For(t => t.Visibility).To(vm => vm.DateEditable).WithConversion("Visibility").OneWay();
            set.Bind(TimeValueLabelContainerView).For(t => t.Visibility).To(vm => vm.TimeEditable).WithConversion("Visibility").OneWay();
        }

        protected override void ValueAccessibilityBinding(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<DorvaLin.Android.Core.Views.Widget.Field.Edit.BaseFieldEditView, DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.DateTimeFieldViewModel> set)
        {
            // Both labels use the same AccessibilityId, passed through the StringSuffix converter
            // with a different suffix parameter for each.
            set.Bind(DateValueLabelContainerView.ValueLabelView).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value_date").OneWay();
            set.Bind(TimeValueLabelContainerView.ValueLabelView).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value_time").OneWay();
        }

        protected override void FieldStateBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, DateTimeFieldViewModel> set)
        {
            set.Bind(DateValueLabelContainerView).For(v => v.FieldState).To(vm => vm.FieldState).OneWay();
            set.Bind(TimeValueLabelContainerView).For(v => v.FieldState).To(vm => vm.FieldState).OneWay();
        }

        protected override void SublabelBindings(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<DorvaLin.Android.Core.Views.Widget.Field.Edit.BaseFieldEditView, DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.DateTimeFieldViewModel> set)
        {
            // Both containers show one shared sublabel; the icon is set once, while the text and
            // visibility follow the view model.
            set.Bind(DateValueLabelContainerView.SublabelView.IconView).For("DrawableName").To(vm => vm.SublabelIcon).OneTime();
            set.Bind(TimeValueLabelContainerView.SublabelView.IconView).For("DrawableName").To(vm => vm.SublabelIcon).OneTime();
            set.Bind(DateValueLabelContainerView.SublabelView).For(v => v.Text).To(vm => vm.SublabelText).OneWay();
            set.Bind(TimeValueLabelContainerView.SublabelView).For(v => v.Text).To(vm => vm.SublabelText).OneWay();
            set.Bind(DateValueLabelContainerView.SublabelView).For(v => v.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility").OneWay();
            set.Bind(TimeValueLabelContainerView.SublabelView).For(v => v.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility").OneWay();
        }
    }
}
