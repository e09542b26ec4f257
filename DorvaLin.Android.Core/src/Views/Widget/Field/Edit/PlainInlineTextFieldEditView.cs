/*
 * Presents a text field as an inline, directly editable multiline text input whose text stays in
 * two-way sync with the view model's unformatted text. The base view supplies
 * ValueLabelContainerView. The constructor configures it, and the two binding overrides connect
 * its value view to the view model. Text flows both ways, while the maximum length and the editing
 * start and finish commands flow one way from the view model.
 */
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;
using FormStyle = DorvaLin.Core.Framework.Form.FormStyle;
using FormState = DorvaLin.Core.DSL.Model.Form.FormState;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
    public sealed class PlainInlineTextFieldEditView : BaseDirectlyEditableFieldEditView<TextFieldViewModel>
    {
        // ============================================================================================================
        // Properties
        // ============================================================================================================
        private int? _maximumLength;
        /// <summary>
        /// The view model's MaxLength reaches the container through this setter, and null is passed
        /// on to SetMaxLength unchanged.
        /// </summary>
        public int? MaximumLength
        {
            get { return _maximumLength; }
            set
            {
                _maximumLength = value;

                ValueLabelContainerView.SetMaxLength(_maximumLength);
            }
        }


        // ============================================================================================================
        // Constructors
        // ============================================================================================================
        public PlainInlineTextFieldEditView(Context context) : base(context)
        {
            // This runs after the base constructor, so ValueLabelContainerView is already
            // available here.
            ValueLabelContainerView.SwitchToMultilineTextInputType();
            // With this set, firing the keyboard action button makes the container request focus.
            ValueLabelContainerView.ShouldRequestFocusOnActionButtonFired = true;
        }

        // ============================================================================================================
        // BaseDirectlyEditableFieldEditView
        // ============================================================================================================
        protected override void AdditionalBindings(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<BaseFieldEditView, TextFieldViewModel> set)
        {
            set.Bind(this).For(view => view.MaximumLength).To(vm => vm.MaxLength).OneWay();

            set.Bind(ValueLabelContainerView.ValueView).For(view => view.EditingStartedCommand).To(vm => vm.EditingStartedCommand).OneWay();
            set.Bind(ValueLabelContainerView.ValueView).For(view => view.EditingFinishedCommand).To(vm => vm.EditingFinishedCommand).OneWay();
        }

        protected override void ValueBinding(Cirrious.MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<BaseFieldEditView, TextFieldViewModel> set)
        {
            // Two-way: edits in the value view are written back to UnformattedText, and changes to
            // UnformattedText replace the displayed text.
            set.Bind(ValueLabelContainerView.ValueView).For(v => v.Text).To(vm => vm.UnformattedText).TwoWay();
        }
    }
}
