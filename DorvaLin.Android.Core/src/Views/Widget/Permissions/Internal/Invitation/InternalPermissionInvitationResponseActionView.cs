/*
 * A button that shows a drawable icon to the left of its caption and keeps the icon and text
 * centred as one block across its width. OnMeasure computes the width the text needs and caches it
 * in _measuredTextWidth, and OnDraw reads that cached value to shift the canvas. SetBindings wires
 * the icon name, caption and click command from a response-action view model, each read once. This
 * button is the element that InternalPermissionInvitationResponseView inflates for each action.
 */
using System;
using Android.Runtime;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Invitation;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.Internal.Invitation
{
    [Register("dorvaLin.android.core.views.widget.permissions.internal.invitation.InternalPermissionInvitationResponseActionView")]
    public class InternalPermissionInvitationResponseActionView :
        global::Android.Widget.Button,
        IBindingOwnerView
    {
        /// <summary>
        /// Icon edge length and icon-to-text gap, converted to pixels once in the constructor;
        /// OnDraw uses both to find the width of the icon-plus-text block.
        /// </summary>
        private readonly int _iconSizePixels;
        private readonly int _iconTextSpacingPixels;

        /// <summary>
        /// Written by OnMeasure and read by OnDraw, so the centring offset depends on a measure
        /// pass having run with the current Text.
        /// </summary>
        private float _measuredTextWidth;

        private string _icon;

        public Cirrious.MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

        public string Icon
        {
            get => _icon;
            // A null or empty name returns early and leaves any drawable already set in place.
            // Otherwise the drawable goes into the left compound slot and keeps its intrinsic
            // bounds.
            set
            {
                _icon = value;

                if (string.IsNullOrEmpty(_icon))
                {
                    return;
                }

                var icon = Context.GetDrawable(_icon);

                SetCompoundDrawablesWithIntrinsicBounds(icon, null, null, null);
            }
        }

        public InternalPermissionInvitationResponseActionView(
            global::Android.Content.Context context,
            global::Android.Util.IAttributeSet attrs)
            : base(context, attrs)
        {
            _iconSizePixels = Context.ConvertPointsToPixels(DorvaLin.Core.Base.Resource.Dimensions.InternalPermissionInvitationButtonIconSize);
            _iconTextSpacingPixels = Context.ConvertPointsToPixels(DorvaLin.Core.Base.Resource.Dimensions.InternalPermissionInvitationButtonIconLabelSpacing);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The caption is measured with the button's own Paint, so the width follows the
            // current text size and typeface.
            _measuredTextWidth = Paint.MeasureText(Text);
            // The width adds the icon size, the text width, the icon-to-label gap, and the left
            // and right padding from the shared dimension resources. All of these except the text
            // width are converted from points to pixels.
            var contentWidth =
                _iconSizePixels +
                _measuredTextWidth +
                Context.ConvertPointsToPixels(DorvaLin.Core.Base.Resource.Dimensions.InternalPermissionInvitationButtonIconLabelSpacing) +
                Context.ConvertPointsToPixels(DorvaLin.Core.Base.Resource.Dimensions.InternalPermissionInvitationButtonPadding.Left) +
                Context.ConvertPointsToPixels(DorvaLin.Core.Base.Resource.Dimensions.InternalPermissionInvitationButtonPadding.Right);

            // The height is fixed at the minimum touch area size, whatever the height spec asks
            // for.
            SetMeasuredDimension(
                MeasureSpec.MakeMeasureSpec(Convert.ToInt32(contentWidth), MeasureSpecMode.Exactly),
                Context.ConvertPointsToPixels(DorvaLin.Core.Base.Resource.Dimensions.MinimumTouchAreaSize));
        }

        protected override void OnDraw(global::Android.Graphics.Canvas canvas)
        {
            var contentWidth = Width - PaddingLeft - PaddingRight;
            var actualContentWidth = _measuredTextWidth + _iconSizePixels + _iconTextSpacingPixels;

            // Shifts the content right by half of the unused width so that icon and text sit
            // centred together. For example, Width 300 with padding 20+20 gives 260. Text 100 plus
            // icon 24 plus gap 8 gives 132, so the shift is (260-132)/2 = 64 px.
            canvas.Translate((contentWidth - actualContentWidth) / 2f, 0);

            base.OnDraw(canvas);
        }

        public void SetBindings(InternalPermissionInvitationResponseActionViewModel responseActionViewModel)
        {
            // Each binding below is OneTime, so values are copied when Apply runs. Later changes
            // on the view model do not update the button.
            BindingContext = new Cirrious.MvvmCross.Binding.BindingContext.MvxBindingContext(responseActionViewModel);
            var set = this.CreateBindingSet<InternalPermissionInvitationResponseActionView, InternalPermissionInvitationResponseActionViewModel>();
            set.Bind(this)
                .For(view => view.Icon)
                .To(vm => vm.Icon)
                .OneTime();
            set.Bind(this)
                .For(view => view.Text)
                .To(vm => vm.Caption)
                .OneTime();
            // The Click event is bound by name to ExecuteCommand, so tapping the button runs the
            // command.
            set.Bind(this)
                .For(nameof(Click))
                .To(vm => vm.ExecuteCommand)
                .OneTime();
            set.Apply();
        }
    }
}
