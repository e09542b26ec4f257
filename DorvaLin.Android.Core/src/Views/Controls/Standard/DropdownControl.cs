/*
 * A compound dropdown field that inflates a layout holding caption, value, icon and input-line
 * child views and fills it through its properties. Every constructor except the JNI handle one
 * runs Setup to look up the child views. Enabling or disabling the control also dims the texts,
 * tints the icon and switches the input line. A click on the view is passed on as the Tapped
 * event, but only while the view is attached to a window.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using Resource = _Microsoft.Android.Resource.Designer.Resource;

namespace DorvaLin.Android.Core.Views.Controls.Standard
{
    /// <summary>
    /// Gives the class a fixed Java name so layout XML and the Android runtime can refer to it.
    /// </summary>
    [global::Android.Runtime.Register("dorvaLin.android.core.views.controls.standard.DropdownControl")]
    public sealed class DropdownControl : RelativeLayout, ICrossDropdownControl
    {
        private TextView _captionView;
        private TextView _valueView;
        private ImageView _iconView;
        private InputLineView _inputLineView;

        #region ICrossControl

        bool ICrossControl.Visible
        {
            get { return Visibility == ViewStates.Visible; }
            // Hiding uses Gone, not Invisible, so the control also gives up its space in the
            // layout.
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        #endregion

        #region Android

        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;

                // The base value is set first because UpdateEnabledState reads the new state back
                // through the Enabled getter.
                UpdateEnabledState();
            }
        }

        #endregion

        public string Caption
        {
            // Returns null when the child views were never looked up, as with the JNI handle
            // constructor.
            get { return _captionView?.Text; }
            set
            {
                if (_captionView != null)
                {
                    _captionView.Text = value ?? string.Empty;
                    // A null or empty caption hides the caption view entirely, while an empty
                    // value below keeps its view visible.
                    _captionView.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
                }
            }
        }

        public string Value
        {
            get { return _valueView?.Text; }
            set
            {
                if (_valueView != null)
                {
                    _valueView.Text = value ?? string.Empty;
                }
            }
        }

        public event EventHandler Tapped;

        #region Konstruktoren

        /// <summary>
        /// Wraps an existing Java object and skips Setup, so the child view fields stay null.
        /// </summary>
        public DropdownControl(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public DropdownControl(Context context) : base(context)
        {
            Setup();
        }

        public DropdownControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Setup();
        }

        public DropdownControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Setup();
        }

        public DropdownControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Setup();
        }

        #endregion

        private void Setup()
        {
            // Inflates into this control as the root, which is why the lookups below find the
            // children in this control.
            View.Inflate(Context, Resource.Layout.Control_Dropdown, this);
            
            _captionView = FindViewById<TextView>(Resource.Id.caption);
            _valueView = FindViewById<TextView>(Resource.Id.value);
            _iconView = FindViewById<ImageView>(Resource.Id.icon);
            _inputLineView = FindViewById<InputLineView>(Resource.Id.inputLine);
        }

        private void UpdateEnabledState()
        {
            bool enabled = Enabled;
            Clickable = enabled;

            // When disabled, caption and value are drawn at 40% opacity.
            _captionView.Alpha = enabled ? 1f : 0.4f;
            _valueView.Alpha = enabled ? 1f : 0.4f;

            if (enabled)
            {
                // Passing null removes the tint from the icon.
                _iconView?.SetColorFilter(null);
            }
            else
            {
                _iconView?.SetColorFilter(Colors.FieldWidgetActionButtonDisabledTintColor.ToAndroidColor());
            }

            if (_inputLineView != null)
            {
                _inputLineView.Enabled = enabled;
            }
        }

        #region Android

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Subscribing on attach and unsubscribing on detach keeps one handler at a time and
            // stops Tapped from being raised while the view is detached.
            Click += OnClick;
        }

        protected override void OnDetachedFromWindow()
        {
            Click -= OnClick;

            base.OnDetachedFromWindow();
        }

        private void OnClick(object sender, EventArgs eventArgs)
        {
            // Always reports this control as the sender with empty arguments, whatever the sender
            // of the click was.
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        #endregion

    }
}
