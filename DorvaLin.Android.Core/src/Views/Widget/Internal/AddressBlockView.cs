/*
 * Shows an address block for an AddressBlockViewModel: a caption, the formatted address and a
 * tappable map icon. The constructor inflates the layout and looks up the three child views, so
 * SetBindings must run after construction to connect them to the view model.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
    [WidgetViewFor(typeof(AddressBlockViewModel))]
    public class AddressBlockView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView
    {
        private readonly TextView _caption;
        private readonly TextView _address;
        private readonly ImageView _mapIcon;

        /// <summary>
        /// Passes null attributes and FieldGroupStyleAttribute as the default style attribute, so
        /// the container's style is resolved from the theme.
        /// </summary>
        public AddressBlockView(Context context) : base(context, null, Resource.Attribute.FieldGroupStyleAttribute)
        {
            var view = Inflate(Context, Resource.Layout.Widget_Internal_AddressBlock, this);
            _caption = (TextView)view.FindViewById(Resource.Id.Caption);
            _address = (TextView)view.FindViewById(Resource.Id.Address);
            _mapIcon = (ImageView)view.FindViewById(Resource.Id.Icon);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new MvxBindingContext(viewModel);
            var set = this.CreateBindingSet<AddressBlockView, AddressBlockViewModel>();

            // Caption, address text and visibility are OneWay, so the view only reflects the view
            // model and never writes back to it.
            set.Bind(_caption).For(c => c.Text).To(vm => vm.Caption).OneWay();

            set.Bind(_address).For(c => c.Text).To(vm => vm.FormattedAddress).OneWay();
            // Both ContentDescription bindings read the same AccessibilityId but pass different
            // parameters to the "StringSuffix" converter: "_value" here and "_openMap" for the map
            // icon.
            set.Bind(_address).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_value");

            set.Bind(_mapIcon).For("Click").To(vm => vm.OpenMapCommand).OneWay();
            set.Bind(_mapIcon).For("ContentDescription").To(vm => vm.AccessibilityId).WithConversion("StringSuffix", "_openMap");

            set.Bind(this).For(t => t.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

            // None of the bindings above take effect until Apply runs.
            set.Apply();
        }
    }
}
