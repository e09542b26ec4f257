/*
 * Shows a notification banner bound to a window's Notification and animates it in and out at the
 * top or bottom of the screen. Setting DataContext creates the binding context once and looks up
 * the child views; the Notification binding then drives position, width and visibility. Showing a
 * notification only marks an enter animation as pending, and OnLayout runs the slide-in once the
 * view has a height. Clearing it slides the banner out, after which it is hidden, moved back to
 * its recorded Y and its text cleared. A click forwards to the notification's OnTapped.
 */
using System;
using System.Diagnostics;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;

using Xamarin.Essentials;

using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;

using Rect = Android.Graphics.Rect;

namespace DorvaLin.Android.Core.Views.Layout
{
    /// <summary>
    /// Notification banner that slides in from the top when at the top and up from the bottom
    /// otherwise, and hides itself after sliding out.
    /// </summary>
    [Register("dorvaLin.android.core.views.layout.NotificationView")]
    public class NotificationView : BindingOwnerLinearLayout
    {
        /// <summary>
        /// These child views are looked up only in SetBindings, so they stay null until the first
        /// non-null DataContext is set.
        /// </summary>
        private View _notificationContainer;
        private ImageView _iconView;
        private HtmlTextView _messageView;
        private View _dividerTop;

        /// <summary>
        /// Y recorded before the slide-in and restored when the slide-out ends, so the next banner
        /// starts from the same place.
        /// </summary>
        private float _initialY;

        private NotificationViewModel _notification;
        private NotificationWidth? _displayWidth;

        private bool EnterAnimationPending { get; set; }

        public new object DataContext
        {
            get { return ((IMvxDataConsumer)BindingContext)?.DataContext; }

            set
            {
                // Null is ignored and the last context stays bound; later values only swap the
                // data on the existing binding context.
                if (value == null) return;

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

        public NotificationViewModel Notification
        {
            get { return _notification; }
            set
            {
                _notification = value;

                // An empty message leaves the previous text in place.
                if (!string.IsNullOrEmpty(_notification?.Message))
                {
                    _messageView.Text = _notification?.Message;
                }

                if (_notification != null)
                {
                    // Position is stored before visibility so OnLayout and the slide animations
                    // use the new side.
                    DisplayPosition = _notification.Position;
                    DisplayWidth = _notification.Width;
                    NotificationVisibility = true;

                    if (DisplayPosition == NotificationPosition.Bottom)
                    {
                        _dividerTop.Visibility = ViewStates.Visible;
                    }
                }
                else if (DisplayPosition != null)
                {
                    // A null notification hides the banner only once a position has been set, so
                    // an initial null binding does nothing.
                    NotificationVisibility = false;
                }
            }
        }

        public NotificationPosition? DisplayPosition { get; set; }

        public NotificationWidth? DisplayWidth
        {
            get { return _displayWidth; }
            set
            {
                _displayWidth = value;

                // Any other value, including null, makes the container fill the parent width.
                if (_displayWidth == NotificationWidth.WrapContent)
                {
                    _notificationContainer.LayoutParameters.Width = ViewGroup.LayoutParams.WrapContent;

                    AlignMessageContainerCenterHorizontal();
                }
                else
                {
                    _notificationContainer.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                }
            }
        }

        /// <summary>
        /// Centers this view horizontally; it has effect only when the parent is a RelativeLayout,
        /// and reassigning LayoutParameters applies the new rule.
        /// </summary>
        private void AlignMessageContainerCenterHorizontal()
        {
            var layoutParams = this.LayoutParameters as RelativeLayout.LayoutParams;
            if (layoutParams != null)
            {
                layoutParams.AddRule(LayoutRules.CenterHorizontal);

                this.LayoutParameters = layoutParams;
            }
        }

        public bool NotificationVisibility
        {
            // Invisible still counts as shown; only Gone means hidden.
            get { return this.Visibility != ViewStates.Gone; }
            set
            {
                // True defers the slide-in to the next OnLayout; false also cancels a pending
                // slide-in.
                EnterAnimationPending = value;

                if (!value)
                {
                    // SlideOutNotification does nothing unless the view is currently Visible.
                    this.SlideOutNotification();
                }

                if (value)
                {
                    this.Visibility = ViewStates.Visible;
                }
            }
        }

        public NotificationView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.Click += OnClick;
        }

        private void OnClick(object sender, EventArgs e)
        {
            this.Notification?.OnTapped();
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Layout can run many times; the slide-in runs only once per shown notification
            // because the flag is cleared before it starts.
            if (!EnterAnimationPending)
            {
                return;
            }

            if (!this.DisplayPosition.HasValue)
            {
                return;
            }

            EnterAnimationPending = false;

            SlideInNotification();
        }

        private void SlideInNotification()
        {
            this._initialY = this.GetY();

            if (DisplayPosition == NotificationPosition.Top)
            {
                // Starts one full height above its position and moves down by that height; with a
                // height of 120 the banner goes from Y -120 to Y 0.
                this.SetY(-this.Height);

                this.Animate()
                    .WithLayer()
                    .SetDuration((long)NotificationViewModel.AnimationDuration.TotalMilliseconds)
                    .SetInterpolator(new DecelerateInterpolator())
                    .YBy(this.Height);
            }
            else
            {
                // Bottom banners start at the bottom of the visible window area and rise by
                // their own height.
                var contentHeight = CalculateContentHeight();

                // With a visible frame bottom of 1920 and a status bar of 72 the banner starts at
                // Y 1848 and, with a height of 120, rises to 1728.
                this.SetY(contentHeight);

                this.Animate()
                    .WithLayer()
                    .SetDuration((long)NotificationViewModel.AnimationDuration.TotalMilliseconds)
                    .SetInterpolator(new DecelerateInterpolator())
                    .YBy(-this.Height);
            }
        }

        private int CalculateContentHeight()
        {
            // GetIdentifier returns 0 when the platform has no such resource, and the bottom
            // banner then starts at Y 0.
            var statusBarHeight = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (statusBarHeight > 0)
            {
                var statusBarDimension = Resources.GetDimensionPixelSize(statusBarHeight);

                var windowRect = new Rect();

                ((global::Android.App.Activity)Context).Window.DecorView.RootView.GetWindowVisibleDisplayFrame(windowRect);

                // The cast needs Context to be an Activity; the status bar height is subtracted
                // from the bottom of the window's visible display frame.
                return windowRect.Bottom - statusBarDimension;
            }

            return 0;
        }

        private void SlideOutNotification()
        {
            if (this.Visibility != ViewStates.Visible)
            {
                return;
            }

            if (DisplayPosition == NotificationPosition.Top)
            {
                // Leaves the way it came in, up for top banners and down for bottom ones, and
                // OnSlideOutEnded runs when the animation ends.
                this.Animate()
                    .WithLayer()
                    .YBy(-this.Height)
                    .SetDuration((long)NotificationViewModel.AnimationDuration.TotalMilliseconds)
                    .SetInterpolator(new DecelerateInterpolator())
                    .WithEndAction(new Java.Lang.Runnable(this.OnSlideOutEnded));
            }
            else
            {
                this.Animate()
                    .WithLayer()
                    .YBy(this.Height)
                    .SetDuration((long)NotificationViewModel.AnimationDuration.TotalMilliseconds)
                    .SetInterpolator(new DecelerateInterpolator())
                    .WithEndAction(new Java.Lang.Runnable(this.OnSlideOutEnded));
            }
        }

        private void OnSlideOutEnded()
        {
            // Hidden only after the banner is out of view; then the Y is reset and the text
            // cleared for the next one.
            this.Visibility = ViewStates.Gone;

            this.SetY(_initialY);

            _messageView.Text = null;
        }

        private void SetBindings()
        {
            _iconView = FindViewById<ImageView>(Resource.Id.notificationViewMessageIcon);
            _messageView = FindViewById<HtmlTextView>(Resource.Id.notificationViewMessageText);
            _dividerTop = FindViewById(Resource.Id.notificationDividerTop);
            _notificationContainer = FindViewById(Resource.Id.notificationView);

            // Bound to the window view model: its Notification feeds the Notification property and
            // the notification's icon name feeds the icon view.
            var set = this.CreateBindingSet<NotificationView, IWindow>();
            
            set.Bind(this).For(view => view.Notification).To(vm => vm.Notification).OneWay();

            set.Bind(_iconView).For("DrawableName").To(vm => vm.Notification.Icon).OneWay();

            set.Apply();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Removing before adding keeps a single handler, since the constructor already
            // subscribed and the view may be attached more than once.
            this.Click -= OnClick;
            this.Click += OnClick;
        }

        protected override void OnDetachedFromWindow()
        {
            // Unsubscribed on detach and subscribed again on the next attach.
            this.Click -= OnClick;
            base.OnDetachedFromWindow();
        }
    }
}
