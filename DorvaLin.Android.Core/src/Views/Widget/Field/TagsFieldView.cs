/*
 * Shows a tag list field as a row of tags in a flexbox, in both edit and read state. The edit view
 * inflates the flexbox layout and hands it to the value container as a custom presenter. That
 * presenter is visible only while the field has a value, and tapping opens the tag selector. In
 * both views the separated value list is bound to the flexbox through the custom TagViewCreator
 * target.
 */
using Android.Content;
using Android.Flexbox;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    [WidgetViewFor(typeof(TagsFieldViewModel), FormState.Edit)]
    public class TagsFieldEditView : BaseLabelAndValueFieldEditView<IArrayValue<string>, TagsFieldViewModel>
    {
        private readonly FlexboxLayout _flexbox;

        public TagsFieldEditView(Context context) : base(context)
        {
            // The inflated container is not attached to a parent here; the value container takes
            // it over.
            var container = View.Inflate(Context, Resource.Layout.Widget_Field_Suggested_FlexBox, null);
            _flexbox = container.FindViewById<FlexboxLayout>(Resource.Id.flexbox);
            ValueLabelContainerView.AddCustomValuePresenter(container, false);
        }

        /// <summary>
        /// Replaces the base value binding, so the value is shown only through the flexbox
        /// presenter.
        /// </summary>
        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TagsFieldViewModel> set)
        {
            // When HasValue is false the custom presenter is hidden and the tags are not visible.
            set.Bind<FieldValueAndLabelContainer>(ValueLabelContainerView).For(v => v.ShowCustomValuePresenter)
                .To(vm => vm.HasValue).OneWay();
            set.Bind(_flexbox).For("TagViewCreator").To(vm => vm.SeparatedValueList).OneWay();
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, TagsFieldViewModel> set)
        {
            base.AdditionalBindings(set);
            // A tap on the container runs the tag selector command from the view model.
            set.Bind<FieldValueAndLabelContainer>(ValueLabelContainerView)
                .For(v => v.ClickCommand)
                .To(vm => vm.ShowTagSelectorCommand)
                .OneWay();
        }
    }

    [WidgetViewFor(typeof(TagsFieldViewModel), FormState.Read)]
    public class TagsFieldReadView : BaseFieldReadView<IArrayValue<string>, TagsFieldViewModel>
    {
        /// <summary>
        /// The initializer runs before the base constructor, so the base can inflate this flexbox
        /// layout; the constructor below then finds the flexbox inside it.
        /// </summary>
        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_Suggested_FlexBox;

        private readonly FlexboxLayout _flexbox;

        public TagsFieldReadView(Context context) : base(context)
        {
            _flexbox = FindViewById<FlexboxLayout>(Resource.Id.flexbox);
        }

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TagsFieldViewModel> set)
        {
            // The same TagViewCreator binding as the edit view, with no visibility toggle.
            set.Bind(_flexbox).For("TagViewCreator").To(vm => vm.SeparatedValueList).OneWay();
        }
    }
}
