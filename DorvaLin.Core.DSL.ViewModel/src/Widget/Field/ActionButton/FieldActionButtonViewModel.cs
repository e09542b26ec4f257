/*
 * Represents a button shown next to a field. It holds an icon, a placement type, visible and
 * enabled flags, and an async command run when the button is pressed. The flags and the icon raise
 * change notifications only when the value really changes. Callers can tie visibility to a field's
 * HasValue through RegisterToHasValue, which keeps one listener at a time, and OnUnload disposes
 * that listener.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton
{
    public class FieldActionButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// Listener on a field's HasValue set by RegisterToHasValue; it is null until registration
        /// and again after unload.
        /// </summary>
        private IDisposable _hasValueChangeListener;

        private bool _visibility = true;
        private bool _enabled = true;
        private string _icon;

        public ActionButtonType Type { get; }

        public bool Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility == value) {
                    return;
                }

                _visibility = value;
                OnPropertyChanged(nameof(Visibility));
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) {
                    return;
                }

                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        public string Icon
        {
            get => _icon;
            set
            {
                if (_icon == value) {
                    return;
                }

                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public IAsyncCommand ExecuteCommand { get; protected set; }

        /// <summary>
        /// Leaves ExecuteCommand unset; derived classes assign it through the protected setter.
        /// </summary>
        protected FieldActionButtonViewModel(string icon, ActionButtonType type)
        {
            _icon = icon;
            Type = type;
        }

        public FieldActionButtonViewModel(string icon, Action executeAction, ActionButtonType type = ActionButtonType.AboveTheLine)
            :this(icon, type)
        {
            // A null action leaves ExecuteCommand null instead of creating a command that does
            // nothing.
            if (executeAction != null) {
                // The synchronous action runs inside the async command, which then completes with
                // an already finished task.
                ExecuteCommand = new AsyncCommand(() =>
                {
                    executeAction();

                    return Task.FromResult(true);
                });
            }
        }

        public FieldActionButtonViewModel(string icon, Func<Task> executeAction, ActionButtonType type = ActionButtonType.AboveTheLine)
            : this(icon, type)
        {
            if (executeAction != null) {
                ExecuteCommand = new AsyncCommand(executeAction);
            }
        }

        public FieldActionButtonViewModel(string icon, IAsyncCommand asyncCommand, ActionButtonType type = ActionButtonType.AboveTheLine)
            : this(icon, type)
        {
            ExecuteCommand = asyncCommand;
        }

        public void RegisterToHasValue(IFieldViewModel fieldViewModel, bool hideWhenHasValue)
        {
            // Disposing the previous listener first means only the most recently registered field
            // drives visibility.
            _hasValueChangeListener?.Dispose();

            // With hideWhenHasValue true, a field that has a value gives Visibility false. With it
            // false, the button shows only while the field has a value.
            void UpdateVisibility(bool hasValue) => Visibility = hideWhenHasValue ? !hasValue : hasValue;

            _hasValueChangeListener = PropertyListener.Create(fieldViewModel, viewModel => viewModel.HasValue, UpdateVisibility);

            // Syncs visibility with the current HasValue right away instead of waiting for the
            // next change.
            UpdateVisibility(fieldViewModel.HasValue);
        }

        /// <summary>
        /// Called by the owning field view model each time it is attached to a data object's field.
        /// </summary>
        public virtual void OnFieldAttached(IFieldViewModel fieldViewModel, ICoreField coreField)
        {
        }

        public override void OnUnload()
        {
            // Nulling the field after disposal lets a later registration or a second unload skip
            // the dispose.
            _hasValueChangeListener?.Dispose();
            _hasValueChangeListener = null;

            base.OnUnload();
        }
    }
}
