/*
 * Presents a checkbox with a text label inflated from a layout, implementing the cross-platform
 * checkbox interface. Label and Checked keep their own copies of the values and push them into the
 * inner views. Clicking anywhere on the container toggles Checked, and any change of the inner
 * CheckBox raises CheckedStateChanged. The click and change handlers are attached only while the
 * view is in a window.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.Framework.Common.Controls.Standard;

namespace DorvaLin.Android.Core.Views.Controls.Standard
{
    public class CheckboxControl : FrameLayout, ICrossCheckboxControl
    {
        CheckBox _checkBox;
        TextView _labelView;
        string _label;
        /// <summary>
        /// Value returned by Checked; only the Checked setter writes it, and that setter then
        /// copies it into the CheckBox.
        /// </summary>
        bool _checked;

        public event EventHandler CheckedStateChanged;

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                if (_labelView != null)
                {
                    _labelView.Text = _label;
                }
            }
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                if (_checkBox != null)
                {
                    _checkBox.Checked = _checked;
                }
            }
        }

        public CheckboxControl(Context context) : base(context)
        {
            SetupView(context);
        }

        public CheckboxControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetupView(context);
        }

        void SetupView(Context context)
        {
            // The layout is inflated without a parent and then added as the single child of this
            // frame, after which the inner views are looked up by id.
            var view = LayoutInflater.From(context)?.Inflate(Resource.Layout.Control_Checkbox, null);
            AddView(view);

            _checkBox = FindViewById<CheckBox>(Resource.Id.checkboxControlCheckbox);
            _labelView = FindViewById<TextView>(Resource.Id.checkboxControlCheckboxLabel);
        }

        void OnContainerClicked(object sender, EventArgs e)
        {
            // Setting Checked updates the CheckBox, whose change handler then raises
            // CheckedStateChanged, so a container click reaches listeners by that path.
            Checked = !Checked;
        }

        void OnCheckedChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckedStateChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            _checkBox.CheckedChange += OnCheckedChanged;
            Click += OnContainerClicked;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            _checkBox.CheckedChange -= OnCheckedChanged;
            Click -= OnContainerClicked;
        }
    }
}
