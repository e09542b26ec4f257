/*
 * Shows an email's attachments as a captioned list. The constructor inflates the layout into this
 * view and keeps the caption and the list. SetBindings gives the list an adapter that shares this
 * view's binding context, then binds the view's visibility, the list items and the caption to the
 * attachment list view model.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Email;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Email
{
    [WidgetViewFor(typeof(EmailAttachmentListViewModel), FormState.Read, FormStyle.Default)]
    public class EmailAttachmentListView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        private readonly TextView _caption;
        private readonly EmailAttachmentItemListView _listView;

        public EmailAttachmentListView(Context context) : base(context, null, Resource.Attribute.ContentGroupStyleAttribute)
        {
            var contentView = View.Inflate(Context, Resource.Layout.Widget_List_EmailAttachmentItemList, this);
            // Fills the parent's width and wraps the height, which the self-expanding list
            // determines.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            _caption = contentView.FindViewById<TextView>(Resource.Id.listCaption);
            _listView = contentView.FindViewById<EmailAttachmentItemListView>(Resource.Id.listView);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            // The adapter gets the same binding context so each row can bind its own item, and it
            // is set before the items binding is applied.
            _listView.Adapter = new EmailAttachmentListViewAdapter(Context, BindingContext);

            var bindingSet = this.CreateBindingSet<EmailAttachmentListView, EmailAttachmentListViewModel>();
            bindingSet.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();
            bindingSet.Bind(_listView).For(l => l.ItemsSource).To(vm => vm.Items);
            bindingSet.Bind(_caption).For(textView => textView.Text).To(vm => vm.Caption);
            // The caption string drives both the caption's text and, through the VisibilityString
            // converter, whether it is shown.
            bindingSet.Bind(_caption).For(textView => textView.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString");
            bindingSet.Apply();
        }
    }
}
