/*
 * Builds the bindings for each row of the attachment list. Rows come from the attachment item
 * template set in the constructor. For each row, SetBindingsForItem gives it a fresh binding
 * context for its item, then binds the file name, status message, icon, click command and three
 * download-state markers.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Email;

namespace DorvaLin.Android.Core.Views.Widget.Email
{
    public class EmailAttachmentListViewAdapter : BindableAdapter
    {
        public EmailAttachmentListViewAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
        {
            ItemTemplateId = Resource.Layout.Widget_ListItem_EmailAttachment;
        }

        protected override void SetBindingsForItem(int position, View view, object itemDataContext)
        {
            // The template's root must be a BindingOwnerListViewItem, since it is cast both to
            // IBindingOwnerView and to that type below.
            var bindableView = (IBindingOwnerView) view;
            // The context has no owning view and the row's item as its data context, and it
            // replaces whatever context the row held for an earlier item.
            bindableView.BindingContext = new MvxAndroidBindingContext(Context, null, itemDataContext);

            var itemText = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var itemSubText = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var itemIcon = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            var itemDownloadSuccess = view.FindViewById<View>(Resource.Id.itemDownloadFinished);
            var itemDownloadError = view.FindViewById<View>(Resource.Id.itemDownloadError);
            var itemDownlaodingIndicator = view.FindViewById<ProgressBar>(Resource.Id.itemProgressBar);
        
            var bindingSet = ((BindingOwnerListViewItem) view).CreateBindingSet<BindingOwnerListViewItem, EmailAttachmentListItemViewModel>();

            bindingSet.Bind(itemText).For(v => v.Text).To(item => item.FileName).OneWay();
            bindingSet.Bind(itemSubText).For(v => v.Text).To(item => item.StatusMessage).OneWay();
            bindingSet.Bind(itemSubText).For(v => v.Visibility).To(item => item.StatusMessage).WithConversion("VisibilityString");
            bindingSet.Bind(itemIcon).For("CrossImage").To(item => item.Icon).OneWay();

            // A tap anywhere on the row runs the item's ItemClickedCommand.
            bindingSet.Bind(view).For("Click").To(item => item.ItemClickedCommand);

            // The progress, success and error markers each follow their own flag, so more than one
            // can show if the flags overlap.
            bindingSet.Bind(itemDownlaodingIndicator).For(v => v.Visibility).To(item => item.DownloadingIsInProgress).WithConversion("Visibility");
            bindingSet.Bind(itemDownloadSuccess).For(v => v.Visibility).To(item => item.FileAvailable).WithConversion("Visibility");
            bindingSet.Bind(itemDownloadError).For(v => v.Visibility).To(item => item.DownloadingError).WithConversion("Visibility");

            bindingSet.Apply();
        }
    }
}
