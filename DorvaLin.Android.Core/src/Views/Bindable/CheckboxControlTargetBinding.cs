/*
 * Two-way binding for a CheckboxControl property found by reflection: writes go through the
 * property-info base class, and the control's CheckedStateChanged event reports the new Checked
 * value back to the source.
 */
using System;
using System.Reflection;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using DorvaLin.Android.Core.Views.Controls.Standard;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Android.Core.Views.Bindable
{
    public class CheckboxControlTargetBinding : MvxPropertyInfoTargetBinding<CheckboxControl>
    {
        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        public CheckboxControlTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target, targetPropertyInfo)
        {
            var checkBoxView = View;
            // The handler is attached only if View resolves to a CheckboxControl; Dispose checks
            // the same way before detaching.
            if (checkBoxView != null)
                checkBoxView.CheckedStateChanged += OnCheckedChanged;
        }

        private void OnCheckedChanged(object sender, EventArgs eventArgs)
        {
            var checkBoxView = View;
            if (checkBoxView != null)
                FireValueChanged(checkBoxView.Checked);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var checkBoxView = View;
                if (checkBoxView != null)
                    checkBoxView.CheckedStateChanged -= OnCheckedChanged;
            }
            base.Dispose(isDisposing);
        }
    }
}
