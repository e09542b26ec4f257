/*
 * Represents a toolbar entry that looks up its command definition, obtains a handler, and exposes
 * caption, icon, style and visibility for binding. The handler is either the constructor override
 * or one the factory builds with a form execution context. Visibility is a condition registered
 * with VisibilityAggregator in Initialize, re-evaluated on the handler's CanExecuteChanged, after
 * ApplyContext rechecks availability, and on ReloadAsync. Handlers with custom content can replace
 * the definition's caption and icon and raise property changes when that content changes.
 * Initialize must run before ApplyContext or RefreshState, and OnUnload detaches the handler
 * events and unloads the handler.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ToolbarCommandItemViewModel :
        ToolbarExecutableItemViewModel<IToolbarCommandItemDefinition>, IToolbarCommandItem, ICommandViewModel
    {
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IImageProviders _imageProviders;

        /// <summary>
        /// Null until Initialize, and stays null when the lookup throws
        /// DefinitionNotFoundException, which is why the members reading it use null-conditional
        /// access.
        /// </summary>
        private CommandDefinition _commandDefinition;

        private ICommandHandler _commandHandler;
        /// <summary>
        /// Starts as "a handler exists" and may be replaced by the handler's own availability check
        /// in ApplyContext; false keeps the item hidden.
        /// </summary>
        private bool _commandHandlerAvailable;

        private IConditionToken _visibilityConditionToken;

        /// <summary>
        /// Set only when the handler implements ICommandHandlerWithCustomContent; it supplies
        /// caption and icon overrides and its event is unsubscribed in OnUnload.
        /// </summary>
        private ICommandHandlerWithCustomContent _commandHandlerWithCustomContent;

        /// <summary>
        /// Cached once by InitializeContent, so Style never changes afterwards; when the definition
        /// is missing both fields keep their default values.
        /// </summary>
        private CrossIcon _definitionIcon;
        private ButtonStyle _definitionButtonStyle;

        public string CommandId => _commandDefinition?.Id ?? string.Empty;
        public string Caption => GetCaption();
        public string Description => string.Empty;
        public ButtonStyle Style => GetButtonStyle();
        public ICrossImage Icon => GetIconImage();
        public string RightIcon => string.Empty;
        public bool Enabled => true;
        /// <summary>
        /// The icon shows only when the style includes it and an icon resolves, either the
        /// handler's custom icon or the definition's.
        /// </summary>
        public bool IsIconVisible =>
            (Style == ButtonStyle.ICON || Style == ButtonStyle.ICON_AND_CAPTION) &&
            GetIcon() != null;
        public bool IsCaptionVisible =>
            Style == ButtonStyle.CAPTION || Style == ButtonStyle.ICON_AND_CAPTION;
        public bool VisibilityIndeterminate => GetVisibilityIndeterminateState();
        public bool Highlighted => Definition?.Command?.Highlighted ?? false;
        public Color? IconTintColor => Highlighted ? Colors.FormHeaderHighlightedItemIconTintColor : (Color?)null;

        /// <summary>
        /// Without a handler, repeated execution is off and the base class uses a 2000 ms delay
        /// between runs.
        /// </summary>
        public override bool AllowRepeatedExecution => _commandHandler?.AllowRepeatedExecution ?? false;
        protected override int RepeatedExecutionDelayMSecs => _commandHandler?.RepeatedExecutionDelayMSecs ?? 2000;

        /// <summary>
        /// Items inside a menu, and items with no icon to show, always go to the overflow.
        /// </summary>
        public bool AlwaysInOverflow => ParentMenu != null || GetIcon() == null;

        protected override string LocalAccessibilityId => "ToolbarCommandItem_" + (CommandId ?? "unknown");

        public ToolbarCommandItemViewModel(ICrossDispatcher crossDispatcher, ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory, IDateTimeInfoProvider dateTimeInfoProvider, IImageProviders imageProviders,
            ICommandHandler commandHandlerOverride = null)
            : base(crossDispatcher, dateTimeInfoProvider)
        {
            _commandDefinitionRepository = commandDefinitionRepository;
            _commandHandlerFactory = commandHandlerFactory;
            _imageProviders = imageProviders;

            _commandHandler = commandHandlerOverride;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Registered before the try so a token exists even when the definition is missing; in
            // that case _commandHandlerAvailable stays false and the item stays hidden.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(GetVisibleState);

            // A missing definition is swallowed: no CanExecuteChanged subscription is made and
            // InitializeContent does not run.
            try
            {
                _commandDefinition = _commandDefinitionRepository.GetCommandDefinition(Definition.Command);

                var commandContext = new FormCommandExecutionContext(OwnerForm, this);

                // The constructor override wins; the factory is asked only when none was given,
                // and it may return null, leaving the item unavailable.
                if (_commandHandler == null)
                {
                    _commandHandler = _commandHandlerFactory.Create(_commandDefinition, commandContext);
                }

                _commandHandlerAvailable = (_commandHandler != null);

                if (_commandHandler != null)
                {
                    _commandHandler.CanExecuteChanged += OnCanExecuteChanged;
                }

                InitializeContent();
            }
            catch (DefinitionNotFoundException)
            {
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Only conditional handlers can change availability per context; their result replaces
            // the value set in Initialize.
            var conditionalCommandHandler = _commandHandler as ICommandHandlerWithConditionalAvailability;
            if (conditionalCommandHandler != null)
            {
                _commandHandlerAvailable = await conditionalCommandHandler.CheckAvailabilityAsync();
            }

            // Reads the field InitializeContent set, so custom content is initialized only for
            // handlers that implement both interfaces.
            var customContentCommandHandler = _commandHandlerWithCustomContent as ICommandHandlerWithCustomContentInitializer;
            if (customContentCommandHandler != null)
            {
                await customContentCommandHandler.InitializeCustomContentAsync();
            }

            // Re-evaluated after both awaits so visibility reflects the new availability and
            // content.
            _visibilityConditionToken?.Reevaluate();
        }

        public override Task ReloadAsync()
        {
            _visibilityConditionToken?.Reevaluate();

            return Task.FromResult(true);
        }

        /// <summary>
        /// Called by the base class's execution path; the CommandResult is discarded here.
        /// </summary>
        protected override async Task Execute()
        {
            await ExecuteAsync();
        }

        public async Task<CommandResult> ExecuteAsync()
        {
            // Returns null when no handler exists, so callers must handle a null result.
            return (_commandHandler != null) ? await _commandHandler.ExecuteAsync() : null;
        }

        private void InitializeContent()
        {
            var customContentCommandHandler = _commandHandler as ICommandHandlerWithCustomContent;

            if (customContentCommandHandler != null)
            {
                _commandHandlerWithCustomContent = customContentCommandHandler;
                _commandHandlerWithCustomContent.CustomContentChanged += OnCustomContentChanged;
            }

            _definitionIcon = GetDefinitionIcon();
            _definitionButtonStyle = GetDefinitionButtonStyle();
        }

        /// <summary>
        /// An in-group label is used only inside a non-default menu other than "viewMenu" or
        /// "actionMenu". For example, with InGroupLabel empty and Label "Save", the caption is
        /// "Save".
        /// </summary>
        protected virtual string GetDefinitionCaption()
        {
            var caption = string.Empty;

            if (ParentMenu != null && ParentMenu.ContributionPointId != "viewMenu" && ParentMenu.ContributionPointId != "actionMenu" && !ParentMenu.IsDefault) 
                caption = _commandDefinition?.InGroupLabel ?? string.Empty;

            if (string.IsNullOrEmpty(caption))
                caption = _commandDefinition?.Label ?? string.Empty;
            
            return caption;
        }

        /// <summary>
        /// Virtual hooks called once from InitializeContent; subclasses can override them to supply
        /// a different icon or style.
        /// </summary>
        protected virtual CrossIcon GetDefinitionIcon()
        {
            return _commandDefinition?.Icon;
        }

        protected virtual ButtonStyle GetDefinitionButtonStyle()
        {
            // With no definition the style falls back to ICON.
            return _commandDefinition?.Style.ToButtonStyle() ?? ButtonStyle.ICON;
        }

        private string GetCaption()
        {
            // The custom label wins only while HasCustomLabel is true; otherwise the definition
            // caption is recomputed on each read.
            return (_commandHandlerWithCustomContent != null && _commandHandlerWithCustomContent.HasCustomLabel) ?
                _commandHandlerWithCustomContent.CustomLabel : GetDefinitionCaption();
        }

        private ICrossImage GetIconImage()
        {
            // GetIcon can return null when neither custom content nor the definition has an icon;
            // it is passed to the image provider as is.
            var icon = GetIcon();
            return _imageProviders.GetIconImage(icon, IconImageOptions.Default);
        }

        private CrossIcon GetIcon()
        {
            return (_commandHandlerWithCustomContent != null && _commandHandlerWithCustomContent.HasCustomIcon) ? 
                _commandHandlerWithCustomContent.CustomIcon : _definitionIcon;
        }

        private ButtonStyle GetButtonStyle()
        {
            return _definitionButtonStyle;
        }

        private void OnCustomContentChanged(object sender, EventArgs eventArgs)
        {
            // Notifies only for the parts the handler currently overrides, so bindings re-read
            // Caption or Icon through the getters above.
            if (_commandHandlerWithCustomContent == null)
            {
                return;
            }

            if (_commandHandlerWithCustomContent.HasCustomLabel)
            {
                OnPropertyChanged(nameof(Caption));
            }

            if (_commandHandlerWithCustomContent.HasCustomIcon)
            {
                OnPropertyChanged(nameof(Icon));
            }
        }

        private bool GetVisibleState()
        {
            // Visible only when the handler exists, is available in this context and reports Executable;
            // Indeterminate counts as hidden.
            return _commandHandlerAvailable && GetHandlerCanExecuteState() == CommandCanExecuteState.Executable;
        }

        private CommandCanExecuteState GetHandlerCanExecuteState()
        {
            // A missing handler counts as NotExecutable, so the item is hidden.
            return _commandHandler?.CanExecute() ?? CommandCanExecuteState.NotExecutable;
        }

        private bool GetVisibilityIndeterminateState()
        {
            // True only when the handler is available, the item is hidden, and the handler reports
            // Indeterminate, letting the view tell "undecided" apart from "not executable".
            return _commandHandlerAvailable && !Visibility &&
                   GetHandlerCanExecuteState() == CommandCanExecuteState.Indeterminate;
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            RefreshState();
        }

        public void RefreshState()
        {
            // Dereferences the token without a null check, so this must not be called before
            // Initialize.
            _visibilityConditionToken.Reevaluate();

            OnPropertyChanged(nameof(Enabled));
        }

        public override void OnUnload()
        {
            // Events are detached before Unload and only when a handler exists; base.OnUnload runs
            // last and clears ParentMenu.
            if (_commandHandler != null)
            {
                _commandHandler.CanExecuteChanged -= OnCanExecuteChanged;

                if (_commandHandlerWithCustomContent != null)
                {
                    _commandHandlerWithCustomContent.CustomContentChanged -= OnCustomContentChanged;
                }

                _commandHandler.Unload();
            }

            base.OnUnload();
        }
    }
}
