/*
 * Backs a button widget that runs a command named by its definition. Initialize looks up the
 * command definition and asks the handler factory for a handler bound to the owner form, then
 * subscribes to the handler's change events. Caption and icon are recomputed on every read: the
 * widget definition comes first, then the handler's custom content, then the command definition.
 * Visibility is a condition registered with the visibility aggregator that needs the handler to
 * report Executable and the form's context and mode to match the command's context, and it is
 * re-evaluated whenever the handler raises CanExecuteChanged. OnUnload detaches both subscriptions
 * and drops the handler.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Buttons;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Command;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Buttons
{
    public class CommandButtonViewModel : WidgetViewModel<ICommandButtonDefinition>, ICommandViewModel, IContentButtonViewModel
    {
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IContextMatcher _contextMatcher;
        private readonly IImageProviders _imageProviders;
        /// <summary>
        /// Token for the IsVisible condition, kept so that handler events can force the aggregator
        /// to re-evaluate it.
        /// </summary>
        private readonly IConditionToken _visibilityConditionToken;

        private CommandDefinition _commandDefinition;

        private ICommandHandler _commandHandler;

        private ICommandHandlerWithCustomContent _commandHandlerWithCustomContent;

        public string Caption => GetCaption();
        /// <summary>
        /// Each read calls GetButtonStyle twice, so a CAPTION style shows only the caption and
        /// ICON_AND_CAPTION shows both.
        /// </summary>
        public bool CaptionVisible => GetButtonStyle() == ButtonStyle.CAPTION || GetButtonStyle() == ButtonStyle.ICON_AND_CAPTION;

        public ICrossImage Icon => GetIconImage();
        public bool IconVisible => GetButtonStyle() == ButtonStyle.ICON || GetButtonStyle() == ButtonStyle.ICON_AND_CAPTION;

        public ICommand TapCommand { get; }

        public CommandButtonViewModel(
            ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory,
            IContextMatcher contextMatcher,
            IImageProviders imageProviders)
        {
            _commandDefinitionRepository = commandDefinitionRepository;
            _commandHandlerFactory = commandHandlerFactory;
            _contextMatcher = contextMatcher;
            _imageProviders = imageProviders;

            // This is registered before Initialize runs, so IsVisible must cope with a null
            // handler, which it treats as not visible.
            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(IsVisible);

            TapCommand = new AsyncCommand(ExecuteCommandAsync);
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            base.Initialize();

            // A DefinitionNotFoundException from either call is swallowed, and fields not yet
            // assigned stay null. The button then reports invisible, ExecuteAsync returns null,
            // and the caption falls back to the widget caption or an empty string.
            try
            {
                _commandDefinition = _commandDefinitionRepository.GetCommandDefinition(Definition.Command);
                _commandHandler = _commandHandlerFactory.Create(
                    _commandDefinition,
                    new FormCommandExecutionContext(OwnerForm, this));

                // The factory may return null, and every later use of the handler checks for that.
                if (_commandHandler != null)
                {
                    _commandHandler.CanExecuteChanged += OnCanExecuteChanged;
                }

                // Only handlers with custom content can supply their own label and icon and raise
                // CustomContentChanged.
                if (_commandHandler is ICommandHandlerWithCustomContent commandHandlerWithCustomContent)
                {
                    _commandHandlerWithCustomContent = commandHandlerWithCustomContent;
                    _commandHandlerWithCustomContent.CustomContentChanged += OnCustomContentChanged;
                }
            }
            catch (DefinitionNotFoundException)
            {
            }
        }

        private bool IsVisible()
        {
            // With no handler the left side is null, which is not equal to Executable, so
            // canExecute is false.
            var canExecute = _commandHandler?.CanExecute() == CommandCanExecuteState.Executable;
            // The null check on OwnerForm short-circuits before the matcher reads its Context and
            // Mode.
            return canExecute && OwnerForm != null && _contextMatcher.Matches(OwnerForm.Context, OwnerForm.Mode, Definition?.Command?.Context);
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // The pattern match also fails when the custom content field is null, so the await is
            // skipped.
            if (_commandHandlerWithCustomContent is ICommandHandlerWithCustomContentInitializer initializer)
            {
                await initializer.InitializeCustomContentAsync();
            }
        }

        /// <summary>
        /// Precedence runs from the widget's own style, then the command's style, and falls back to
        /// ICON_AND_CAPTION when both are NONE.
        /// </summary>
        private ButtonStyle GetButtonStyle()
        {
            if (Definition != null && Definition.Style != ButtonStyle.NONE)
            {
                return Definition.Style;
            }

            if (_commandDefinition != null && _commandDefinition.Style.ToButtonStyle() != ButtonStyle.NONE)
            {
                return _commandDefinition.Style.ToButtonStyle();
            }

            return ButtonStyle.ICON_AND_CAPTION;
        }

        private string GetCaption()
        {
            // An empty widget caption counts as unset, just like a null one.
            if (!string.IsNullOrEmpty(Definition?.Caption))
            {
                return Definition.Caption;
            }

            if (_commandHandlerWithCustomContent != null && _commandHandlerWithCustomContent.HasCustomLabel)
            {
                return _commandHandlerWithCustomContent.CustomLabel;
            }

            // For example, with no widget caption, no custom label and no command definition, the
            // button gets an empty caption rather than null.
            return _commandDefinition?.Label ?? string.Empty;
        }

        private ICrossImage GetIconImage()
        {
            var icon = GetIcon();
            return _imageProviders.GetIconImage(icon, IconImageOptions.Default);
        }

        private Base.Resource.Icons.CrossIcon GetIcon()
        {
            // The widget icon is resolved per InAppId of the owner form, and null is passed when
            // there is no form.
            var icon = Definition?.Icon?.GetValue(OwnerForm?.InAppId);
            if (icon != null)
            {
                return icon;
            }
            if (_commandHandlerWithCustomContent != null && _commandHandlerWithCustomContent.HasCustomIcon)
            {
                return _commandHandlerWithCustomContent.CustomIcon;
            }
            return _commandDefinition?.Icon;
        }

        private async Task ExecuteCommandAsync()
        {
            await ExecuteAsync();
        }

        public async Task<CommandResult> ExecuteAsync()
        {
            // The result is null when there is no handler. TapCommand discards the result, while
            // callers of ExecuteAsync receive it.
            return _commandHandler == null ? null : await _commandHandler.ExecuteAsync();
        }

        private void OnCanExecuteChanged(object sender, System.EventArgs eventArgs)
        {
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            _visibilityConditionToken.Reevaluate();
        }

        private void OnCustomContentChanged(object sender, System.EventArgs eventArgs)
        {
            // Caption and Icon are computed on read, so bindings only refresh when these
            // notifications are raised. Style does not depend on custom content, so the visibility
            // flags are not raised.
            OnPropertyChanged(nameof(Caption));
            OnPropertyChanged(nameof(Icon));
        }

        public override void OnUnload()
        {
            // Nulling the handler means that any later IsVisible call returns false and
            // ExecuteAsync returns null.
            if (_commandHandler != null)
            {
                _commandHandler.CanExecuteChanged -= OnCanExecuteChanged;
                _commandHandler.Unload();
                _commandHandler = null;
            }

            if (_commandHandlerWithCustomContent != null)
            {
                _commandHandlerWithCustomContent.CustomContentChanged -= OnCustomContentChanged;
                _commandHandlerWithCustomContent = null;
            }

            base.OnUnload();
        }
    }
}
