/*
 * Serves as the abstract base for distribution list widgets. The constructor inflates the embedded
 * list layout into this layout and keeps its caption, list, message and action icon controls for
 * subclasses, which bind them in SetBindings.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    public abstract class DistributionListViewBase : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        protected ListMessageView MessageView { get; }
        protected TextView CaptionView { get; }
        protected MassDataAdaptiveListView ListView { get; }
        protected ImageView ActionIconView { get; }

        /// <summary>
        /// The base receives null attributes and ContentGroupStyleAttribute as its default style.
        /// </summary>
        public DistributionListViewBase(Context context) 
            : base(context, null, Resource.Attribute.ContentGroupStyleAttribute)
        {
            var view = Inflate(Context, Resource.Layout.Widget_List_EmbeddedListContent, this);
            CaptionView = view.FindViewById<TextView>(Resource.Id.listCaption);
            ListView = view.FindViewById<MassDataAdaptiveListView>(Resource.Id.listView);
            // The lookup starts from this instead of the inflated view. The layout was inflated
            // with this as its root, so the search still reaches it.
            MessageView = FindViewById<ListMessageView>(Resource.Id.listMessage);
            ActionIconView = view.FindViewById<ImageView>(Resource.Id.actionIcon);
        }

        public abstract void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel);
    }
}
