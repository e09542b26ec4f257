/*
 * Presents one command as an entry of a radial menu, pairing its definition data with the handler
 * that runs it. The constructor fills Title and Icon from the command definition and passes the
 * icon through the supplied delegate. InitializeAsync must run next: it decides visibility,
 * applies any label or icon the handler supplies, and starts tracking the enabled state through
 * the handler's CanExecuteChanged event. ExecuteAsync passes straight to the handler, and OnUnload
 * detaches the event and unloads the handler, so it belongs after initialization.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.Framework.RadialMenu
{
    public sealed class RadialMenuItemViewModel : BaseViewModel
    {
        private readonly ContextMenuItemDefinition _contextMenuItemDefinition;
        private readonly ICommandHandler _commandHandler;
        private readonly RadialMenuGetIconImageDelegate _getIconImageDelegate;

        /// <summary>
        /// The item's title/label.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// The item's icon.
        /// </summary>
        public ICrossImage Icon { get; private set; }

        /// <summary>
        /// The item's background color.
        /// </summary>
        public Color Color { get; internal set; }

        /// <summary>
        /// Id of the context-menu entry, not of the command definition passed to the constructor.
        /// </summary>
        internal string CommandId => _contextMenuItemDefinition.Id;

        /// <summary>
        /// Null when the context-menu entry sets no Position.
        /// </summary>
        internal int? Rank => _contextMenuItemDefinition.Position;

        /// <summary>
        /// Starts true, so an item reads as enabled until InitializeAsync first asks the handler.
        /// </summary>
        private bool _enabled = true;

        /// <summary>
        /// True if an item is enabled, false if not.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            private set
            {
                // Skipping equal values keeps repeated CanExecuteChanged events from raising a
                // change notification when nothing changed.
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// True if an item is visible, false if not.
        /// </summary>
        public bool Visible { get; private set; } = true;

        public RadialMenuItemViewModel(CommandDefinition commandDefinition,
            ContextMenuItemDefinition contextMenuItemDefinition, ICommandHandler commandHandler,
            RadialMenuGetIconImageDelegate getIconImageDelegate)
        {
            _contextMenuItemDefinition = contextMenuItemDefinition;
            _commandHandler = commandHandler;
            _getIconImageDelegate = getIconImageDelegate;

            // A null label becomes an empty string, so Title is never null right after
            // construction.
            Title = commandDefinition.Label ?? string.Empty;
            Icon = _getIconImageDelegate(commandDefinition.Icon);
        }

        internal async Task InitializeAsync()
        {
            var commandHandlerWithConditionalAvailability =
                _commandHandler as ICommandHandlerWithConditionalAvailability;
            if (commandHandlerWithConditionalAvailability != null)
            {
                // A hidden item stops here, so it never subscribes to CanExecuteChanged and
                // Enabled keeps its default of true.
                Visible = await commandHandlerWithConditionalAvailability.CheckAvailabilityAsync();

                if (!Visible)
                {
                    return;
                }
            }

            ICommandHandler commandHandler = _commandHandler;
            var commandHandlerWithCustomContent = commandHandler as ICommandHandlerWithCustomContent;
            if (commandHandlerWithCustomContent != null)
            {
                // The initializer is awaited before HasCustomLabel and HasCustomIcon are read, so
                // the label and icon are taken only after it has finished.
                var customContentInitializer =
                    commandHandlerWithCustomContent as ICommandHandlerWithCustomContentInitializer;
                if (customContentInitializer != null)
                {
                    await customContentInitializer.InitializeCustomContentAsync();
                }

                if (commandHandlerWithCustomContent.HasCustomLabel)
                {
                    Title = commandHandlerWithCustomContent.CustomLabel;
                }
                if (commandHandlerWithCustomContent.HasCustomIcon)
                {
                    // The custom icon goes through the same delegate as the definition's icon and
                    // replaces the one set in the constructor.
                    Icon = _getIconImageDelegate(commandHandlerWithCustomContent.CustomIcon);
                }
            }

            // Subscribing before the first UpdateEnabledState means any CanExecuteChanged raised
            // from this point on updates Enabled.
            _commandHandler.CanExecuteChanged += CommandHandlerOnCanExecuteChanged;
            UpdateEnabledState();
        }

        internal Task ExecuteAsync()
        {
            return _commandHandler.ExecuteAsync();
        }

        private void CommandHandlerOnCanExecuteChanged(object commandHandler, EventArgs eventArgs)
        {
            UpdateEnabledState();
        }

        private bool GetEnabledState()
        {
            CommandCanExecuteState commandCanExecuteState = _commandHandler.CanExecute();
            switch (commandCanExecuteState)
            {
                // Executable and Indeterminate map to true, and every other state maps to false.
                case CommandCanExecuteState.Executable:
                // Indeterminate commands still count as enabled, so the item stays tappable.
                case CommandCanExecuteState.Indeterminate:
                {
                    return true;
                }
                default:
                {
                    return false;
                }
            }
        }

        private void UpdateEnabledState()
        {
            Enabled = GetEnabledState();
        }

        /// <inheritdoc />
        public override void OnUnload()
        {
            // Detaching first means a CanExecuteChanged raised during Unload no longer reaches
            // UpdateEnabledState.
            _commandHandler.CanExecuteChanged -= CommandHandlerOnCanExecuteChanged;
            _commandHandler.Unload();
            base.OnUnload();
        }
    }
}
