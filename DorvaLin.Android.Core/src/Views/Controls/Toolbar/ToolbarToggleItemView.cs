/*
 * Shows a toolbar toggle button as a clickable frame with an icon, inflated from a layout and
 * driven by a toolbar toggle item through one-way MvvmCross bindings. The item's visibility, icon,
 * action, active state and accessibility id map onto the view's visibility, Icon, click, Selected
 * state and content description.
 */
using Android.Content;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Common.Controls.Toolbar;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.Views.Controls.Toolbar
{
    public class ToolbarToggleItemView : FrameLayout, IBindingOwnerView
    {
        readonly ImageView _iconView;
        ICrossImage _icon;
        public ToolbarToggleItemView(Context context, ICrossToolbarToggleItem item) : base(context)
        {
            Inflate(context, Resource.Layout.Control_Toolbar_ToggleItem, this);

            _iconView = FindViewById<ImageView>(Resource.Id.icon);

            // Made clickable explicitly so the frame itself receives the taps that run the bound
            // Click action.
            Clickable = true;
            SetBackgroundResource(Resource.Drawable.Control_Toolbar_ToggleItemBackground);

            CreateBindings(item);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public ICrossImage Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;

                // A null icon is stored but leaves the image shown before in place.
                if (_icon != null)
                {
                    _icon.SetToImageView(_iconView);
                }
            }
        }

        void CreateBindings(ICrossToolbarToggleItem item)
        {
            BindingContext = new MvxBindingContext(item);

            var bindings = this.CreateBindingSet<ToolbarToggleItemView, ICrossToolbarToggleItem>();
            bindings.Bind(this).For(view => view.Visibility).To(vm => vm.Visible).WithConversion("Visibility").OneWay();
            bindings.Bind(this).For(view => view.Icon).To(vm => vm.Icon).OneWay();
            // Binding Click to the item's Action runs that action when the frame is tapped.
            bindings.Bind(this).For("Click").To(vm => vm.Action).OneWay();
            // The item's Active flag sets the view's Selected state.
            bindings.Bind(this).For(view => view.Selected).To(vm => vm.Active).OneWay();
            bindings.Bind(this).For("ContentDescription").To(vm => vm.AccessibilityId).OneWay();
            bindings.Apply();
        }
    }
}
