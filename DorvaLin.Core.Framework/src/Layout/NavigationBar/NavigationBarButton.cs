/*
 * Adapts a navigation bar command handler to a bindable, icon-only button. The handler's
 * executable state is cached when the button is created and again whenever the handler raises
 * CanExecuteChanged. Enabled, Visibility and ExecuteAsync all read that cache. Icon changes from
 * the handler only raise a property change, and the image is reloaded lazily when Icon is next
 * read. Unloading the button also unloads its handler.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Layout.NavigationBar.Commands;

namespace DorvaLin.Core.Framework.Layout.NavigationBar
{
    public class NavigationBarButton : BaseViewModel, INavigationBarButton
    {
        /// <summary>
        /// Decides whether a non-executable button is hidden or shown disabled.
        /// </summary>
        private readonly NotAvailableBehaviour _notAvailableBehaviour;

        private readonly INavigationBarCommandHandler _commandHandler;

        /// <summary>
        /// False when there is no handler, or when the handler reports anything other than
        /// Executable.
        /// </summary>
        private bool _commandExecutable;

        private string _currentIconName;

        private ICrossImage _currentIcon;

        #region INavigationBarButton

        public string Caption => string.Empty;

        public string Description => string.Empty;

        public ICrossImage Icon => GetIcon();

        public Color? IconTintColor => null;

        public string RightIcon => string.Empty;

        public ButtonStyle Style => ButtonStyle.ICON;

        public bool Enabled => IsEnabled();

        public bool Visibility => IsVisible();

        /// <summary>
        /// A new command wrapper is created each time this property is read.
        /// </summary>
        public ICommand ExecuteCommand => new AsyncCommand(ExecuteAsync);

        /// <summary>
        /// Example: a NavigateBackCommandHandler gives NavigationBarButton_NavigateBack, because
        /// every occurrence of CommandHandler in the string is removed.
        /// </summary>
        public string AccessibilityId => $"NavigationBarButton_{_commandHandler.GetType().Name}".Replace("CommandHandler", "");

        #endregion

        public NavigationBarButton(INavigationBarCommandHandler commandHandler, NotAvailableBehaviour notAvailableBehaviour)
        {
            _commandHandler = commandHandler;
            _notAvailableBehaviour = notAvailableBehaviour;

            if (_commandHandler != null)
            {
                _commandHandler.CanExecuteChanged += OnCanExecuteChanged;
                _commandHandler.IconChanged += OnIconChanged;
            }

            UpdateCommandExecutable();
        }

        /// <summary>
        /// Updates cached command executable state according to handler.
        /// </summary>
        private void UpdateCommandExecutable()
        {
            _commandExecutable = _commandHandler?.CanExecute() == Command.CommandCanExecuteState.Executable;
        }

        /// <summary>
        /// Checks if command is enabled.
        /// </summary>
        private bool IsEnabled()
        {
            return _commandHandler != null && _commandExecutable;
        }

        /// <summary>
        /// Checks if command is visibile.
        /// </summary>
        private bool IsVisible()
        {
            // With Hide, visibility follows executability; with Disable, the button stays visible
            // but disabled. A missing handler is always hidden.
            return _commandHandler != null && (_commandExecutable || _notAvailableBehaviour != NotAvailableBehaviour.Hide);
        }

        /// <summary>
        /// Returns command handler's icon.
        /// </summary>
        private ICrossImage GetIcon()
        {
            var iconName = _commandHandler.IconName;
            // The image is loaded again only on the first read or when the handler's icon name
            // differs from the cached one.
            if (iconName != _currentIconName || _currentIcon == null)
            {
                _currentIconName = iconName;
                _currentIcon = CrossImage.FromResource(iconName);
            }

            return _currentIcon;
        }

        /// <summary>
        /// Wraps the command execution.
        /// </summary>
        private async Task ExecuteAsync()
        {
            // Uses the cached state, so a tap is ignored unless the last refresh found the command
            // executable. The handler's result is discarded.
            if (_commandExecutable && _commandHandler != null)
            {
                await _commandHandler.ExecuteAsync();
            }
        }

        /// <summary>
        /// Updates the execution state of this button and all associated bindings.
        /// </summary>
        public void RefreshState()
        {
            UpdateCommandExecutable();

            // Both properties are raised because each depends on the cached state refreshed just
            // before.
            OnPropertyChanged(nameof(Enabled));
            OnPropertyChanged(nameof(Visibility));
        }

        /// <summary>
        /// Update state and enabled state of this button.
        /// </summary>
        private void OnCanExecuteChanged(object sender, System.EventArgs eventArgs)
        {
            RefreshState();
        }

        private void OnIconChanged(object sender, System.EventArgs eventArgs)
        {
            OnPropertyChanged(nameof(Icon));
        }

        public override void OnUnload()
        {
            if (_commandHandler != null)
            {
                _commandHandler.IconChanged -= OnIconChanged;
                _commandHandler.CanExecuteChanged -= OnCanExecuteChanged;

                // The handler is unloaded after its events are detached, which lets handlers with
                // their own event subscriptions release them.
                _commandHandler.Unload();
            }

            base.OnUnload();
        }

        public enum NotAvailableBehaviour
        {
            Hide,
            Disable
        }
    }
}
