/*
 * Lists contact persons in a relative layout inflated with a caption, a list, an add button and a
 * message view. SetBindings binds each of these to the view model. The caption's text and its
 * visibility both come from the caption value. The add button takes its icon, click command and
 * visibility from the view model's ActionButton. The list takes its items, its item-click command
 * and the command that opens a radial menu.
 */
using System;
using DorvaLin.Core.Framework.Widget;
using Android.Content;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.ViewModel.Widget.ContactPersonList;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.ContactPersons
{
    [WidgetViewForAttribute(typeof(ContactPersonsListViewModel))]
    public sealed class ContactPersonsListView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        private readonly TextView _caption;
        private readonly MassDataAdaptiveListView _listView;
        private readonly ImageView _addButton;
        private readonly ListMessageView _messageView;

        /// <summary>
        /// The ContentGroupStyleAttribute is passed as the default style attribute, so the theme's
        /// content-group style applies to this layout.
        /// </summary>
        public ContactPersonsListView(Context context) : base(context, null, Resource.Attribute.ContentGroupStyleAttribute)
        {
            // Inflating with this view as the root attaches the layout's views to it, and the
            // returned view is that root, so the lookups below search this view's own tree.
            var view = Inflate(Context, Resource.Layout.Widget_ContactPersonsList_ContactPersonsList, this);
            _caption = view.FindViewById<TextView>(Resource.Id.contactPersonsListCaption);
            _listView = view.FindViewById<MassDataAdaptiveListView>(Resource.Id.contactPersonsListView);
            _addButton = view.FindViewById<ImageView>(Resource.Id.contactPersonsListAdd);
            // Found on this view instead of view, which gives the same result because inflation
            // attached everything to this view.
            _messageView = FindViewById<ListMessageView>(Resource.Id.listMessage);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new Cirrious.MvvmCross.Binding.Droid.BindingContext.MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<ContactPersonsListView, ContactPersonsListViewModel>();
            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();

            set.Bind(_caption)
               .For(textView => textView.Text)
               .To(vm => vm.Caption);
            // Visibility is derived from the caption text through the VisibilityString converter
            // rather than from a separate flag. This binding and the text binding above have no
            // mode set, so they use the default binding mode.
            set.Bind(_caption)
               .For(textView => textView.Visibility)
               .To(vm => vm.Caption)
               .WithConversion("VisibilityString");

            // add button
            set.Bind(_addButton)
               .For("CrossImage")
               .To(vm => vm.ActionButton.Icon)
               .OneWay();
            // "Click", like "CrossImage" above, is a named custom binding target. The source paths
            // all run through ActionButton, so the icon, the command and the visibility all follow
            // that one object.
            set.Bind(_addButton)
               .For("Click")
               .To(vm => vm.ActionButton.Command)
               .OneWay();
            set.Bind(_addButton)
               .For(view => view.Visibility)
               .To(vm => vm.ActionButton.Visible)
               .WithConversion("Visibility")
               .OneWay();

            // list
            set.Bind(_listView)
               .For(l => l.ItemsSource)
               .To(vm => vm.Items);
            set.Bind(_listView)
               .For(l => l.ItemClick)
               .To(vm => vm.ItemSelected);
            // The named RadialMenuOnList target links the view model's open-radial-menu command to
            // the list.
            set.Bind(_listView)
               .For("RadialMenuOnList")
               .To(vm => vm.OpenRadialMenuCommand)
               .OneWay();

            // message view
            set.Bind(_messageView)
               .For(view => view.Message)
               .To(vm => vm.Message)
               .OneWay();

            set.Apply();
        }
    }
}
