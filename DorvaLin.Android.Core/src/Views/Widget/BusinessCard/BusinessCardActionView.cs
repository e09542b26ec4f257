/*
 * Makes an ImageView that shows one address action from an AddressActionViewModel. SetBindings
 * must run first: it creates the binding context and ties the view's visibility, icon and click to
 * the view model's Visibility, Icon and ExecuteCommand. The Icon setter draws each new image onto
 * the view. Touch handling dims the image while pressed and then passes the event on, so the bound
 * Click still fires.
 */
using Android.Content;
using Android.Util;
using Android.Runtime;
using Android.Views;
using DorvaLin.Android.Core.Views.Bindable;

using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using Android.Widget;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.BusinessCard
{
    [Register("dorvaLin.android.core.views.widget.businessCard.BusinessCardActionView")]
    public class BusinessCardActionView : ImageView, IBindingOwnerView

    {
        /// <summary>
        /// Backing field for Icon; the setter both stores the image and pushes it onto this
        /// ImageView.
        /// </summary>
        private ICrossImage _icon;

        public IMvxBindingContext BindingContext { get; set; }
        public ICrossImage Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                // A null image is stored but not drawn, so the view keeps whatever it last showed.
                _icon?.SetToImageView(this);
            }
        }

        public BusinessCardActionView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// One-way bindings only: the view model drives visibility, icon and the click command, and
        /// nothing flows back.
        /// </summary>
        public void SetBindings(AddressActionViewModel action)
        {

            BindingContext = new MvxBindingContext(action);

            var bindingSet = this.CreateBindingSet<BusinessCardActionView, AddressActionViewModel>();

            // Visibility passes through the converter registered as "Visibility" before it reaches
            // the view.
            bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

            bindingSet.Bind(this).For(view => view.Icon).To(vm => vm.Icon).OneWay();

            bindingSet.Bind(this).For("Click").To(vm => vm.ExecuteCommand).OneWay();

            bindingSet.Apply();

        }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            // Down dims the view to half opacity and Move keeps it dimmed. Up, Cancel and every
            // other action restore full opacity, so a drag that leaves the view still ends
            // undimmed.
            switch (motionEvent.Action)
            {
                case MotionEventActions.Down:
                    this.Alpha = 0.5f;
                    break;
                case MotionEventActions.Move:
                    break;
                default:
                    this.Alpha = 1f;
                    break;
            }

            // The base call is what turns the touch into a click, so the bound ExecuteCommand
            // depends on it.
            return base.OnTouchEvent(motionEvent);
        }
    }
}
