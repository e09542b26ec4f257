/*
 * Button whose binding source is a single LabeledCommand rather than a view model, so clicking it
 * executes that command and its text shows the command's label.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Android.Core.Login.Views
{
    [global::Android.Runtime.Register("dorvaLin.android.core.login.views.LoginLabeledCommandButtonView")]
    public class LoginLabeledCommandButtonView : global::Android.Widget.Button, DorvaLin.Android.Core.Views.Bindable.IBindingOwnerView, IMvxBindingContextOwner
    {
        public Cirrious.MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

        public LoginLabeledCommandButtonView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(
            context, attrs)
        {
        }

        public void SetupBindings(LabeledCommand labeledCommand)
        {
            BindingContext = new Cirrious.MvvmCross.Binding.BindingContext.MvxBindingContext(labeledCommand);

            var bindingSet = this.CreateBindingSet<LoginLabeledCommandButtonView, LabeledCommand>();
            // The empty path binds the source object itself, the command, to Click; OneTime means
            // later changes to the label are not shown.
            bindingSet.Bind(this).For("Click").To(vm => vm).OneTime();
            bindingSet.Bind(this).For(view => view.Text).To(vm => vm.Label).OneTime();
            bindingSet.Apply();
        }
    }
}
