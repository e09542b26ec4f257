/*
 * Supplies the caption, alignment and optional tap action for a form header title. Initialize
 * takes a title passed as a form parameter, or a definition caption without script. ApplyContext
 * only acts while the caption is still empty. It then falls back to the root widget's caption, a
 * script-evaluated definition caption, or the primary context item's caption. A tap command comes
 * either from a command id through SetTapCommand or from a section picker when the context item
 * offers several sections. OnUnload releases the subscription, handler and binding gathered along
 * the way.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class TitleViewModel : WidgetViewModel<ITitleDefinition>, IFormHeaderItem
    {

        #region -- Fields --

        /// <summary>
        /// Empty means no caption has been resolved yet; ApplyContext relies on that to decide
        /// whether to look further.
        /// </summary>
        private string _caption = string.Empty;

        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Kept only when the caption came from a mass-data item, so OnUnload can detach the
        /// CaptionChanged handler.
        /// </summary>
        private IMassDataContextItem _massDataContextItem;

        /// <summary>
        /// Binding that writes the evaluated definition caption into Caption; disposed on unload.
        /// </summary>
        private ValueEvaluatorPropertyChain _captionPropertyChain;

        /// <summary>
        /// Handler behind a tap command set through SetTapCommand; unloaded before being replaced
        /// and on unload.
        /// </summary>
        private ICommandHandler _tapCommandHandler;
        private IAsyncCommand _tapCommand;

        #endregion

        #region -- Init --

        public TitleViewModel(
            ICommandHandlerFactory commandHandlerFactory,
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            IMainThreadDispatcher mainThreadDispatcher)
        {
            _commandHandlerFactory = commandHandlerFactory;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        public override void Initialize()
        {
            base.Initialize();
            InitializeCaption();
        }

        private void InitializeCaption()
        {
            // A title passed to the form as a parameter wins over the definition caption.
            var titleFormParameter = OwnerForm?.Parameters?.GetParameter<TitleFormParameter>();
            if (titleFormParameter?.Title != null)
            {
                Caption = titleFormParameter.Title;
                return;
            }

            var staticCaption = Definition.Caption;
            // A null caption makes this comparison false, and a scripted one is left for
            // ApplyContext to evaluate.
            if (staticCaption?.ContainsScript == false)
            {
                // The translated text is used when the lookup succeeds, otherwise the raw static
                // value.
                Caption = TranslationUtils.TryGetTranslationValue(Definition.Caption.StaticValue, out var translatedValue)
                  ? translatedValue : Definition.Caption.StaticValue;
            }
        }

        public async override Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            // A caption already set by Initialize is never overwritten here.
            if (string.IsNullOrEmpty(Caption))
            {
                await InitializeCaptionAsync(context);
            }
        }

        private async Task InitializeCaptionAsync(IContext context)
        {
            var ownerFormWidgetRootViewModel = OwnerForm?.RootWidget as ICaptionProviderWidgetViewModel;
            if (ownerFormWidgetRootViewModel?.Caption != null && !string.IsNullOrEmpty(ownerFormWidgetRootViewModel.Caption))
            {
                Caption = ownerFormWidgetRootViewModel.Caption;
            }
            else if (Definition.Caption != null)
            {
                await InitializeCaptionFromDefinitionAsync();
            }
            else
            {
                InitializeCaptionFromContextItem(context);
            }
        }

        private async Task InitializeCaptionFromDefinitionAsync()
        {
            // The script context is passed as a lambda, so it reads OwnerForm's ScriptContext when
            // invoked rather than now.
            _captionPropertyChain = await ValueEvaluatorPropertyChainBuilder.Create(_mainThreadDispatcher)
                .For<TitleViewModel, string>(this, viewModel => viewModel.Caption)
                .To(_scriptEvaluatorFactory.CreateForScriptableProperty(
                    new Framework.Scripting.ScriptContextProvider(() => OwnerForm?.ScriptContext),
                    Definition.Caption
                )).ApplyAsync();
        }

        private void InitializeCaptionFromContextItem(IContext context)
        {
            // A mass-data item takes precedence over a view-object item, and only the former is
            // watched for later caption changes.
            if (context.TryGetPrimary(out IMassDataContextItem massDataContextItem))
            {
                Caption = massDataContextItem.Caption;

                _massDataContextItem = massDataContextItem;
                _massDataContextItem.CaptionChanged += OnContextItemCaptionChanged;
            }
            else if (context.TryGetPrimary(out ViewObjectContextItem viewObjectContextItem))
            {
                Caption = viewObjectContextItem.Caption;
            }

            // Checked apart from the caption branches above, so a sectioned item gets a section
            // picker whichever caption source applied.
            if (context.TryGetPrimary(out IMassDataContextItemWithSections contextItemWithSections))
            {
                InitializeSections(contextItemWithSections);
            }
        }

        private void InitializeSections(IMassDataContextItemWithSections contextItemWithSections)
        {
            // An existing tap command is kept rather than replaced by the section picker.
            if (TapCommand != null)
            {
                return;
            }

            // A null section list counts as zero; with zero or one section there is nothing to
            // switch to, so no command or arrow icon appears.
            if ((contextItemWithSections.AvailableSections?.Count() ?? 0) <= 1)
            {
                return;
            }

            TapCommand = new AsyncCommand(OnSelectSectionAsync);
        }

        private async Task OnSelectSectionAsync()
        {
            await _commandHandlerFactory.ExecuteOnceAsync(
                commandId: "dorvalin.internal.change_massdata_section",
                commandExecutionContext: new FormCommandExecutionContext(OwnerForm, this)
            );
        }

        #endregion

        public void SetTapCommand(string commandId)
        {
            // The old handler is dropped first, so at most one handler stays live even when the
            // new id is empty or unresolved.
            if (_tapCommandHandler != null)
            {
                _tapCommandHandler.Unload();
            }

            _tapCommandHandler = null;
            if (string.IsNullOrEmpty(commandId))
            {
                TapCommand = null;
                return;
            }

            _tapCommandHandler = _commandHandlerFactory.Create(
                commandId,
                new FormCommandExecutionContext(OwnerForm, this)
            );
            if (_tapCommandHandler == null)
            {
                TapCommand = null;
                return;
            }

            // The field is read at tap time, so a tap after OnUnload has cleared it does nothing.
            var command = new AsyncCommand(async () =>
            {
                if (_tapCommandHandler != null)
                {
                    await _tapCommandHandler.ExecuteAsync();
                }
            });
            // Only handlers that disallow repeats pass their millisecond delay to the command.
            if (!_tapCommandHandler.AllowRepeatedExecution)
            {
                command.RepeatedExecutionDelayMSecs = _tapCommandHandler.RepeatedExecutionDelayMSecs;
            }
            TapCommand = command;
        }

        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        /// <summary>
        /// The arrow shows exactly when a tap command exists; TapCommand's setter raises change
        /// notices for both derived properties.
        /// </summary>
        public string RightIcon => TapCommand != null ? "icon_arrow_blue_down" : null;

        public virtual bool RightIconVisible => !string.IsNullOrEmpty(RightIcon);

        public IAsyncCommand TapCommand
        {
            get => _tapCommand;
            set
            {
                _tapCommand = value;
                OnPropertyChanged(nameof(TapCommand));
                OnPropertyChanged(nameof(RightIcon));
                OnPropertyChanged(nameof(RightIconVisible));
            }
        }

        public Alignment Alignment => Alignment.CENTER;

        /// <summary>
        /// Requires the title definition to also implement IAlignedItemDefinition, or the cast
        /// throws.
        /// </summary>
        public Alignment TextAlignment => ((IAlignedItemDefinition)Definition).Alignment;

        public IDefaultHeaderTitleContent Content { get; set; }

        /// <summary>
        /// Null captions are ignored, so the last known caption stays shown.
        /// </summary>
        private void OnContextItemCaptionChanged(object sender, EventArgs e)
        {
            if (_massDataContextItem?.Caption != null)
            {
                Caption = _massDataContextItem?.Caption;
            }
        }

        public override void OnUnload()
        {
            base.OnUnload();
            if (_massDataContextItem != null)
            {
                _massDataContextItem.CaptionChanged -= OnContextItemCaptionChanged;
            }

            _tapCommandHandler?.Unload();
            _tapCommandHandler = null;
            _captionPropertyChain?.Dispose();
            _captionPropertyChain = null;
        }

    }
}
