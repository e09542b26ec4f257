/*
 * An image button that shows an ICrossImage, drops to half opacity while pressed and runs Command
 * when clicked. The click handler is attached while the view is in a window and removed on detach
 * and again on dispose.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Watch;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.IconButtonView")]
    public sealed class IconButtonView : ImageView
    {
        #region Fields

        private ICrossImage _image;

        #endregion Fields

        public ICommand Command { get; set; }

        /// <summary>
        /// Setting a new image applies it to this view at once through SetToImageView.
        /// </summary>
        public ICrossImage Image
        {
            get => _image;
            set
            {
                _image = value;
                _image.SetToImageView(this);
            }
        }

        #region Constructor

        public IconButtonView(Context context) : base(context)
        {
            Setup();
        }

        public IconButtonView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Setup();
        }

        public IconButtonView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Setup();
        }

        public IconButtonView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Setup();
        }

        /// <summary>
        /// Sets a minimum of 40 points each way, converted to pixels, so the touch area keeps that
        /// size even for a small icon. The icon is centered without scaling, and the view is
        /// clickable so the base touch handling produces clicks.
        /// </summary>
        private void Setup()
        {
            SetMinimumWidth(Context.ConvertPointsToPixels(40));
            SetMinimumHeight(Context.ConvertPointsToPixels(40));
            Clickable = true;
            SetScaleType(ScaleType.Center);
        }

        /// <summary>
        /// Down sets alpha to 0.5, Move leaves it unchanged, and any other action, such as Up or
        /// Cancel, restores full opacity. Every event is passed to the base, which raises Click.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            switch (motionEvent.ActionMasked)
            {
                case MotionEventActions.Down:
                    Alpha = 0.5f;
                    break;
                case MotionEventActions.Move:
                    // Don't do anything. Since this is an image button for now,
                    // the user might touch down still when its a motion event so we ignore it
                    break;
                default:
                    Alpha = 1f;
                    break;
            }

            return base.OnTouchEvent(motionEvent);
        }

        #endregion Constructor

        #region Events

        /// <summary>
        /// Command receives a null parameter, and its CanExecute is not consulted first.
        /// </summary>
        private void OnClick(object sender, EventArgs eventArgs)
        {
            Command?.Execute(null);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            Click += OnClick;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            Click -= OnClick;
        }

        /// <summary>
        /// Removing the handler again here also covers a view disposed without being detached;
        /// removing an absent handler has no effect.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Click -= OnClick;
            }

            base.Dispose(disposing);
        }

        #endregion Events
    }
}
