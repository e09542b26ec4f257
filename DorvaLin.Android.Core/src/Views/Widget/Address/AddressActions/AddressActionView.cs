/*
 * Shows one tappable address action as an icon centred in a frame and connects it to its view
 * model. The constructor builds the icon child and OnMeasure fixes the icon's size. Touch handling
 * dims the whole view while it is pressed. SetBindings connects visibility, icon and click to an
 * AddressActionViewModel.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions;

namespace DorvaLin.Android.Core.Views.Widget.Address.AddressActions
{
    public class AddressActionView : FrameLayout, IBindingOwnerView
    {
        public IMvxBindingContext BindingContext { get; set; }

        private readonly int _iconSize;

        private readonly int _size;

        private readonly ImageView _iconView;

        public AddressActionView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _size = Context.ConvertPointsToPixels(Dimensions.MinimumTouchAreaSize);
            // The icon box is 24 + 8 = 32 points square, converted to pixels once here and reused
            // by the icon's layout params and by OnMeasure.
            _iconSize = Context.ConvertPointsToPixels(24 + 8);

            _iconView = new ImageView(Context)
            {
                LayoutParameters = new LayoutParams(_iconSize, _iconSize)
                {
                    Gravity = GravityFlags.Center
                }
            };

            _iconView.SetScaleType(ImageView.ScaleType.FitCenter);
            AddView(_iconView);
        }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            // Down halves the alpha as press feedback and Move keeps it dimmed. Every other
            // action, such as Up or Cancel, restores full opacity. The base handler still runs
            // afterwards, so normal click handling is unaffected.
            switch (motionEvent.Action)
            {
                case MotionEventActions.Down:
                    Alpha = 0.5f;
                    break;

                case MotionEventActions.Move:
                    break;

                default:
                    Alpha = 1f;
                    break;
            }

            return base.OnTouchEvent(motionEvent);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The icon is measured at exactly its square size, whatever the parent offers. The
            // parent's height spec is passed through unchanged for this view's own height.
            _iconView?.Measure(
                MeasureSpec.MakeMeasureSpec(_iconSize, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(_iconSize, MeasureSpecMode.Exactly));

            SetMeasuredDimension(MeasureSpec.MakeMeasureSpec(_size, MeasureSpecMode.Exactly), heightMeasureSpec);
        }

        public void SetBindings(AddressActionViewModel actionsItemViewModel)
        {
            // The context is assigned first because the binding set created on the next line binds
            // against this owner's context.
            BindingContext = new MvxBindingContext(actionsItemViewModel);
            var set = this.CreateBindingSet<AddressActionView, AddressActionViewModel>();
            set.Bind(this)
                .For(view => view.Visibility)
                .To(vm => vm.Visibility)
                .WithConversion("Visibility")
                .OneWay();
            set.Bind(_iconView)
                .For("CrossImage")
                .To(vm => vm.Icon)
                .OneWay();
            set.Bind(this)
                .For("Click")
                .To(vm => vm.ExecuteCommand)
                .OneWay();
            set.Apply();
        }
    }
}
