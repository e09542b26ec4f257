/*
 * Binds an ICommand to a SearchEditText's search request. The bound command is stored, and when
 * the view raises ShouldSearch the command runs with the edit text's current text as its
 * parameter. The event is hooked in SubscribeToEvents, which the binding framework calls, and is
 * unhooked on dispose only if that subscription happened.
 */
using System;
using System.Windows.Input;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Android.Core.Views.Custom;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class BindingSearchEditTextSearchTargetBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Records whether ShouldSearch was hooked, so Dispose removes the handler only after a
        /// successful SubscribeToEvents.
        /// </summary>
        private bool _subscribed;
        private ICommand _command;

        protected SearchEditText SearchEditText => Target as SearchEditText;

        public override Type TargetType => typeof (ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        public string CurrentText => SearchEditText?.EditText.Text;

        public BindingSearchEditTextSearchTargetBinding(object target)
            : base(target)
        {
            // A null target is only traced as an error; the later null checks keep the binding
            // inert instead of throwing.
            if (target == null)
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Error - SearchEditText is null in BindingSearchEditTextSearchTargetBinding");
        }

        protected override void SetValueImpl(object target, object value)
        {
            _command = value as ICommand;
        }

        public override void SubscribeToEvents()
        {
            if (SearchEditText == null)
                return;

            SearchEditText.ShouldSearch += OnShouldSearch;
            _subscribed = true;
        }

        private void OnShouldSearch(object sender, EventArgs e)
        {
            // Does nothing until a command is set; a value that is not an ICommand also leaves the
            // command null.
            _command?.Execute(CurrentText);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && SearchEditText != null && _subscribed)
            {
                SearchEditText.ShouldSearch -= OnShouldSearch;
                _subscribed = false;
            }
            base.Dispose(isDisposing);
        }
    }
}
