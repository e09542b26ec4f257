/*
 * Widget view that shows one text message and binds both that text and its own visibility to a
 * MessageViewModel through MvvmCross. The constructor inflates the layout into this view and keeps
 * the message TextView, so SetBindings must run after construction.
 */
using Android.Content;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget
{
    [WidgetViewForAttribute(typeof(MessageViewModel))]
    public class MessageView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        private readonly TextView _message;

        public MessageView(Context context) : base(context)
        {
            var view = Inflate(Context, Resource.Layout.Widget_Message, this);
            _message = view.FindViewById<TextView>(Resource.Id.message);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Each call builds a new binding context for the given view model; the set below is
            // typed against MessageViewModel.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

            MvxFluentBindingDescriptionSet<MessageView, MessageViewModel> set = this.CreateBindingSet<MessageView, MessageViewModel>();

            set.Bind(_message).For("TranslationText").To(vm => vm.Message).OneWay();
            // Visibility passes through the converter registered as "Visibility"; both bindings
            // are one-way, so changes on the view never flow back.
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion(nameof(Visibility)).OneWay();

            set.Apply();
        }
    }
}
