/*
 * Shows one navigation-bar command as a toolbar button whose caption, description and icon come
 * from the command definition looked up by id. The constructor resolves that definition and builds
 * a handler for it, then caches whether the handler can run. Enabled, Visibility and
 * ExecuteCommand all read that cached flag. When the handler raises CanExecuteChanged, or a caller
 * invokes RefreshState, the flag is recomputed and bindings are notified. OnUnload detaches from
 * the handler and unloads it.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Layout
{
    public class NavigationBarButton : BaseViewModel, IToolbarCommandItem
    {
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly NotAvailableBehaviour _notAvailableBehaviour;

        /// <summary>
        /// Context handed to the handler factory. It offers no source form, widget or object, so
        /// TryGetSourceObject always fails and yields null.
        /// </summary>
        private class NavigationBarCommandExecutionContext : ICommandExecutionContext
        {
            public IFormViewModel SourceForm => null;
            public WidgetViewModel SourceWidget => null;

            public bool TryGetSourceObject<TSourceObject>(out TSourceObject sourceObject) where TSourceObject : class
            {
                sourceObject = default(TSourceObject);
                return false;
            }
        }

        /// <summary>
        /// With Hide, a button whose command can't run is not shown. With Disable, it stays shown
        /// but is disabled.
        /// </summary>
        public enum NotAvailableBehaviour
        {
            Hide,
            Disable
        }

        private CommandDefinition _commandDefinition;
        private ICommandHandler _commandHandler;
        /// <summary>
        /// Cached result of the handler's CanExecute, and false when there is no handler. Enabled,
        /// Visibility and Execute all read this value, and only UpdateCommandExecutable changes it.
        /// </summary>
        private bool _commandExecutable;

        public string Caption => _commandDefinition?.Label?.TranslationValue ?? string.Empty;
        public string Description => _commandDefinition?.Description ?? string.Empty;
        public string Icon => _commandDefinition?.Icon ?? string.Empty;
        public string RightIcon => string.Empty;
        public ButtonStyle Style => ButtonStyle.Default;

        public bool Enabled => IsEnabled();
        public bool Visibility => IsVisible();

        public bool VisibilityIndeterminate => false;

        /// <summary>
        /// Each read builds a new SimpleCommand around Execute.
        /// </summary>
        public ICommand ExecuteCommand
        {
            get
            {
                return new SimpleCommand(Execute);
            }
        }

        public string CommandId { get; }
        public bool Highlighted => false;
        public Color? IconTintColor => null;

        public bool IsInGroup { get; set; }

        public string AccessibilityId => "unknown_ToolbarCommandItem_" + CommandId;

        public NavigationBarButton(ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory, string commandId,
            NotAvailableBehaviour notAvailableBehaviour)
        {
            _commandDefinitionRepository = commandDefinitionRepository;
            _commandHandlerFactory = commandHandlerFactory;

            CommandId = commandId;
            _notAvailableBehaviour = notAvailableBehaviour;

            // Runs once, in the constructor, so the definition and handler are fixed for the
            // button's lifetime.
            Initialize();
        }

        private void Initialize()
        {
            // A DefinitionNotFoundException is swallowed. Fields not yet assigned stay null, so
            // with no definition Caption, Description and Icon are empty and the button is neither
            // enabled nor visible.
            try
            {
                _commandDefinition = _commandDefinitionRepository.GetCommandDefinition(CommandId);
                _commandHandler = _commandHandlerFactory.Create(_commandDefinition, new NavigationBarCommandExecutionContext());

                if (_commandHandler != null)
                {
                    // Keeps the cached flag in step with the handler. OnUnload removes this
                    // subscription.
                    _commandHandler.CanExecuteChanged += OnCanExecuteChanged;
                }

                UpdateCommandExecutable();
            }
            catch (DefinitionNotFoundException)
            {
            }
        }

        private void UpdateCommandExecutable()
        {
            // With a null handler the left side is null, which never equals Executable, so the
            // flag becomes false.
            _commandExecutable = _commandHandler?.CanExecute() ==
                                 CommandCanExecuteState.Executable;
        }

        private bool IsEnabled()
        {
            return _commandDefinition != null && _commandExecutable;
        }

        private bool IsVisible()
        {
            // With a definition and a command that can't run, Hide gives false and Disable gives
            // true. Without a definition the result is always false.
            return _commandDefinition != null && (_commandExecutable ||
                                                  _notAvailableBehaviour != NotAvailableBehaviour.Hide);
        }

        private void Execute()
        {
            // Relies on the flag from the last refresh rather than asking the handler again.
            if (_commandExecutable)
            {
                _commandHandler?.ExecuteAsync();
            }
        }

        private void OnCanExecuteChanged(object sender, EventArgs eventArgs)
        {
            RefreshState();
        }

        /// <summary>
        /// The flag is recomputed before both notifications, so bound views read the new value.
        /// </summary>
        public void RefreshState()
        {
            UpdateCommandExecutable();
            OnPropertyChanged(nameof(Enabled));
            OnPropertyChanged(nameof(Visibility));
        }

        public override void OnUnload()
        {
            if (_commandHandler != null)
            {
                _commandHandler.CanExecuteChanged -= OnCanExecuteChanged;
                _commandHandler.Unload();
            }

            base.OnUnload();
        }
    }
}
