/*
 * Adapts the field edit view to the basic edit layout, in which caption, value text, sublabel and
 * action buttons sit inside a FieldValueAndLabelContainer. The constructor looks up that container
 * once. FillBindingSet runs every base hook and then adds bindings for the has-value flag, the
 * action buttons and the value label text. Several base hooks are moved from the plain label and
 * value TextViews onto the container. ValueBinding is emptied because ValueLabelBinding binds the
 * value text. FieldStateBinding and SublabelBindings, which are empty in the base class, are
 * filled in here.
 */
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
    public abstract class BaseLabelAndValueFieldEditView <TViewModelType> : BaseFieldEditView<TViewModelType>
        where TViewModelType : IFieldViewModel
    {
        public FieldValueAndLabelContainer ValueLabelContainerView { get; private set; }

        protected override int LayoutResourceId { get; } =
            Resource.Layout.Widget_Field_Basic_Edit;

        protected BaseLabelAndValueFieldEditView(Context context) : base(context)
        {
            // Looked up after the base constructor has run. The bindings below dereference this
            // view and its ValueLabelView and SublabelView, so a layout without the
            // ValueLabelContainer id makes SetBindings throw.
            ValueLabelContainerView = FindViewById<FieldValueAndLabelContainer>(Resource.Id.ValueLabelContainer);
        }

        protected override void FillBindingSet(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            // The base hooks run first, and they call the overrides in this class. The three
            // container-only bindings are then added to the same set.
            base.FillBindingSet(set);

            HasValueBinding(set);
            ActionButtonsBinding(set);
            ValueLabelBinding(set);
        }

        void HasValueBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView)
                .For(v => v.HasValue)
                .To(vm => vm.HasValue)
                .OneWay();
        }

        void ActionButtonsBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView)
                .For(v => v.ActionButtons)
                .To(vm => vm.ActionButtons)
                .OneWay();
        }

        void ValueLabelBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView.ValueLabelView)
                .For(v => v.Text)
                .To(vm => vm.StringValue)
                .OneWay();
        }

        /// <summary>
        /// Left empty so the base class does not bind a value TextView; the value text reaches the
        /// container's ValueLabelView through ValueLabelBinding.
        /// </summary>
        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
        }

        protected override void CaptionBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView)
                .For(v => v.Caption)
                .To(vm => vm.Title)
                .OneWay();
        }

        /// <summary>
        /// The raw flag goes to the container without the Visibility converter, so the container
        /// decides how the caption is shown.
        /// </summary>
        protected override void CaptionIsVisibleBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView)
                .For(t => t.IsCaptionVisibleByDefinition)
                .To(vm => (vm as ICaptionedWidgetViewModel).IsCaptionVisible)
                .OneWay();
        }

        /// <summary>
        /// The "_value" ContentDescription goes on the container's value label instead of the
        /// Resource.Id.value view.
        /// </summary>
        protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView.ValueLabelView)
                .For("ContentDescription")
                .To(vm => vm.AccessibilityId)
                .WithConversion("StringSuffix", "_value")
                .OneWay();
        }

        protected override void FieldStateBinding(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView)
                .For(v => v.FieldState)
                .To(vm => vm.FieldState)
                .OneWay();
        }

        protected override void SublabelBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, TViewModelType> set)
        {
            // The icon's DrawableName is bound by its string name and receives the view model's
            // SublabelIcon.
            set.Bind(ValueLabelContainerView.SublabelView.IconView)
                .For("DrawableName")
                .To(vm => vm.SublabelIcon)
                .OneWay();

            set.Bind(ValueLabelContainerView.SublabelView)
                .For(v => v.Text)
                .To(vm => vm.SublabelText)
                .OneWay();

            // The sublabel's visibility goes through the same "Visibility" converter the base
            // class uses for the caption and the whole view.
            set.Bind(ValueLabelContainerView.SublabelView)
                .For(v => v.Visibility)
                .To(vm => vm.IsSublabelVisible)
                .WithConversion("Visibility", null)
                .OneWay();
        }
    }
}
