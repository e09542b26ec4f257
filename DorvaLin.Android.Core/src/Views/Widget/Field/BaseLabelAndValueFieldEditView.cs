/*
 * A base class for field edit views. Each field part (value, caption, sublabel, state, commands
 * and action buttons) binds to the one FieldValueAndLabelContainer, or to a child view of it,
 * taken from the Widget_Field_Basic_Edit layout. The class overrides the binding hooks inherited
 * from BaseFieldEditView so that each hook targets that container. Only the value is bound TwoWay;
 * every other binding is OneWay from view model to view.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    public abstract class BaseLabelAndValueFieldEditView<T, TViewModelType > : BaseFieldEditView<T, TViewModelType >
        where TViewModelType : IFieldViewModel<T>
    {
        /// <summary>
        /// Auto-property initializers run before the base constructor, so this layout id is already
        /// set when the base class constructor starts.
        /// </summary>
        protected override int LayoutResourceId { get; } = Resource.Layout.Widget_Field_Basic_Edit;
        public FieldValueAndLabelContainer ValueLabelContainerView { get; private set; }
        protected TViewModelType ViewModel { get; set; }

        protected BaseLabelAndValueFieldEditView(Context context) : base(context)
        {
            // Every binding method below reads ValueLabelContainerView or one of its child views.
            // This lookup must have found the container before the binding set is filled.
            ValueLabelContainerView = FindViewById<FieldValueAndLabelContainer>(Resource.Id.ValueLabelContainer);
        }

        #region Binding

        /// <summary>
        /// The base bindings run first. Action buttons and the value label have no base hook, so
        /// they are added after them.
        /// </summary>
        protected override void FillBindingSet(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            base.FillBindingSet(set);
            ActionButtonsBinding(set);
            ValueLabelBinding(set);
        }

        private void ActionButtonsBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView).For(v => v.ActionButtons).To(vm => vm.ActionButtons).OneWay();
        }

        private void ValueLabelBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // The read-only label shows the view model's StringValue. The editable ValueView below
            // holds Value.
            set.Bind(ValueLabelContainerView.ValueLabelView).For(v => v.Text).To(vm => vm.StringValue).OneWay();
        }

        protected override void ValueBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // TwoWay sends text the user types back into vm.Value, so the view model's value
            // follows the edit.
            set.Bind(ValueLabelContainerView.ValueView).For(v => v.Text).To(vm => vm.Value).TwoWay();
        }

        protected override void CaptionBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView).For(v => v.Caption).To(vm => vm.Title).OneWay();
        }

        protected override void CaptionIsVisibleBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView).For(t => t.IsCaptionVisible).To(vm => vm.IsCaptionVisible).OneWay();
        }

        protected override void OnFocusChangeCommandBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // The container holds both commands and invokes them when editing finishes or starts.
            // The view model only supplies them, which is why these bindings are OneWay.
            set.Bind(ValueLabelContainerView).For(vlc => vlc.EditingFinishedCommand).To(vm => vm.EditingFinishedCommand).OneWay();
            set.Bind(ValueLabelContainerView).For(vlc => vlc.EditingStartedCommand).To(vm => vm.EditingStartedCommand).OneWay();
        }

        protected override void ValueAccessibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // ContentDescription is bound by name. AccessibilityId passes through the converter
            // registered as StringSuffix, with "_value" as the converter parameter.
            set.Bind(ValueLabelContainerView.ValueLabelView).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value").OneWay();
        }

        protected override void FieldStateBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView).For(v => v.FieldState).To(vm => vm.FieldState).OneWay();
        }

        protected override void SublabelIconBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // "DrawableName" is a binding target named by string on the sublabel's icon view. It
            // receives the view model's SublabelIcon.
            set.Bind(ValueLabelContainerView.SublabelView.IconView).For("DrawableName").To(vm => vm.SublabelIcon).OneWay();
        }

        protected override void SublabelTextBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            set.Bind(ValueLabelContainerView.SublabelView).For(v => v.Text).To(vm => vm.SublabelText).OneWay();
        }

        protected override void SublabelVisibilityBinding(MvxFluentBindingDescriptionSet<BaseFieldView, TViewModelType> set)
        {
            // IsSublabelVisible passes through the converter registered as Visibility, with no
            // parameter, before it reaches the sublabel's Android Visibility.
            set.Bind(ValueLabelContainerView.SublabelView).For(v => v.Visibility).To(vm => vm.IsSublabelVisible).WithConversion("Visibility", null).OneWay();
        }


        #endregion Binding

    }
}
