/*
 * Provides views for user fields. The edit view keeps the base bindings and opens a selector
 * dialog when the value container is tapped. The two read views serve plain user fields and user
 * fields with custom values, and neither adds anything to the base read view.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    [WidgetViewFor(typeof(UserFieldViewModel), FormState.Edit)]
    public class UserFieldEditView : BaseLabelAndValueFieldEditView<string, UserFieldViewModel>
    {
        public UserFieldEditView(Context context) : base(context)
        {
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, UserFieldViewModel> set)
        {
            // Base bindings first, then the click command that opens the selector dialog.
            base.AdditionalBindings(set);
            set.Bind<FieldValueAndLabelContainer>(ValueLabelContainerView)
                .For(v => v.ClickCommand)
                .To(vm => vm.OpenSelectorDialogCommand)
                .OneWay();
        }
    }

    [WidgetViewFor(typeof(UserFieldViewModel), FormState.Read)]
    public sealed class UserFieldView : BaseFieldReadView<string, UserFieldViewModel>
    {
        public UserFieldView(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// A separate read view type, so this view model maps to its own widget registration.
    /// </summary>
    [WidgetViewFor(typeof(UserWithCustomValuesFieldViewModel), FormState.Read)]
    public sealed class UserWithCustomValuesFieldView : BaseFieldReadView<string, UserWithCustomValuesFieldViewModel>
    {
        public UserWithCustomValuesFieldView(Context context) : base(context)
        {
        }
    }
}
