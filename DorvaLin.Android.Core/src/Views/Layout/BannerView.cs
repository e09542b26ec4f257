/*
 * A frame layout that builds its MvvmCross binding context on the first data-context assignment,
 * binding a child text view's Text and its own Click to a BannerViewModel's Text and TapCommand;
 * later assignments only swap the data.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using _Microsoft.Android.Resource.Designer;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Android.Core.Views.Layout
{
    [global::Android.Runtime.Register("dorvaLin.android.core.views.layout.BannerView")]
    public class BannerView : BindingOwnerFrameLayout
    {
        public object DataContext
        {
            // Returns null until a data context has been assigned.
            get => ((IMvxDataConsumer)BindingContext)?.DataContext;
            set
            {
                // Bindings are set up once, on first assignment; later values flow through those
                // existing bindings.
                if (BindingContext == null)
                {
                    BindingContext = new MvxBindingContext(value);
                    SetBindings();
                }
                else
                {
                    ((IMvxDataConsumer)BindingContext).DataContext = value;
                }
            }
        }

        public BannerView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        private void SetBindings()
        {
            TextView bannerTextView = FindViewById<TextView>(Resource.Id.bannerTextView);
            var bindingSet = this.CreateBindingSet<BannerView, BannerViewModel>();
            bindingSet.Bind(bannerTextView).For(view => view.Text).To(vm => vm.Text).OneWay();
            // Bound by event name, so a tap anywhere on the banner runs TapCommand.
            bindingSet.Bind(this).For("Click").To(vm => vm.TapCommand).OneWay();
            bindingSet.Apply();
        }
    }
}
