/*
 * Renders one toolbar action item as a clickable frame with an icon. At construction it inflates
 * its layout, finds the icon view, and binds its visibility, icon, click and content description
 * one-way to the item. Bindings are created last because applying them immediately runs the Icon
 * setter, which writes into the icon view found just before.
 */
using Android.Content;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Common.Controls.Toolbar;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.Views.Controls.Toolbar
{
    public class ToolbarActionItemView : FrameLayout, IBindingOwnerView
    {
        private readonly ImageView _iconView;

        private ICrossImage _icon;

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Setting a new image draws it into the icon view. Setting null stores null but leaves the
        /// previously drawn image in place.
        /// </summary>
        public ICrossImage Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                _icon?.SetToImageView(_iconView);
            }
        }

        /// <summary>
        /// The order matters. The layout must be inflated before FindViewById can locate the icon,
        /// and the icon view must exist before the bindings push the first Icon value.
        /// </summary>
        public ToolbarActionItemView(Context context, ICrossToolbarActionItem item) : base(context)
        {
            Inflate(context, Resource.Layout.Control_Toolbar_ActionItem, this);
            _iconView = FindViewById<ImageView>(Resource.Id.icon);

            Clickable = true;
            SetBackgroundResource(Resource.Drawable.Control_Toolbar_ActionItemBackground);

            CreateBindings(item);
        }

        private void CreateBindings(ICrossToolbarActionItem item)
        {
            // The item becomes the data context, so every binding below reads from it.
            BindingContext = new MvxBindingContext(item);

            var bindingSet = this.CreateBindingSet<ToolbarActionItemView, ICrossToolbarActionItem>();
            // The "Visibility" converter turns the item's boolean into a view visibility state.
            bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visible).WithConversion("Visibility").OneWay();
            bindingSet.Bind(this).For(view => view.Icon).To(vm => vm.Icon).OneWay();
            // A tap runs the item's Action through the view's Click event.
            bindingSet.Bind(this).For("Click").To(vm => vm.Action).OneWay();
            bindingSet.Bind(this).For("ContentDescription").To(vm => vm.AccessibilityId).OneWay();
            bindingSet.Apply();
        }
    }
}
