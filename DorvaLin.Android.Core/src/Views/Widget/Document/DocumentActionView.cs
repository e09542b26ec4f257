using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;

namespace DorvaLin.Android.Core.Views.Widget.Document
{
    /// <summary>
    /// One document action (open, edit, save, discard, ...) as a button: its title as the caption, a tap runs its
    /// TapCommand, a long tap its LongTapCommand, and it is shown only while the action is visible. Inflated from
    /// Widget_Document_Action_Button by DocumentActionGroupView and DocumentActionsView, which place it in their
    /// action container.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.document.DocumentActionView")]
    public class DocumentActionView : Button, IBindingOwnerView
    {
        public IMvxBindingContext BindingContext { get; set; }

        public DocumentActionView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetBindings(DocumentActionViewModel actionViewModel)
        {
            BindingContext = new MvxBindingContext(actionViewModel);

            var set = this.CreateBindingSet<DocumentActionView, DocumentActionViewModel>();
            set.Bind(this).For(view => view.Text).To(vm => vm.Title).OneWay();
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            set.Bind(this).For("Click").To(vm => vm.TapCommand).OneWay();
            set.Bind(this).For("LongClick").To(vm => vm.LongTapCommand).OneWay();
            set.Apply();
        }
    }
}
