/*
 * Edit view for a user field that reuses the label-and-value layout of its base class. It adds one
 * binding, so that tapping the value container runs the view model's OpenSelectorDialogCommand.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field.Edit;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
    [WidgetViewFor(typeof(UserFieldViewModel), FormState.Edit, FormStyle.Default)]
    public class UserFieldEditView: BaseLabelAndValueFieldEditView<UserFieldViewModel>
    {
        /// <inheritdoc />
        public UserFieldEditView(Context context) : base(context)
        {
        }

        protected override void AdditionalBindings(
            MvxFluentBindingDescriptionSet<BaseFieldEditView, UserFieldViewModel> set)
        {
            // Calling the base first keeps the inherited label and value bindings in the same set.
            base.AdditionalBindings(set);
            
            set.Bind(ValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.OpenSelectorDialogCommand)
                .OneWay();
        }
    }
}
