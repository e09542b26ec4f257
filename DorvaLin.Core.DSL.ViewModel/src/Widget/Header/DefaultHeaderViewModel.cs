/*
 * Builds a default header from an IDefaultHeaderDefinition. The header has a centered title, a
 * left-aligned view toolbar and a right-aligned action toolbar, and each is added as a child in
 * that order. Both toolbars receive the same dictionary of special item factories, so an item id
 * such as "searchfield_placeholder" can be turned into a widget built here. The constructor
 * registers the factories and creates the content. Initialize then builds the children, and
 * InitializeContent fills the content from both toolbars. ApplyContext and ReloadAsync update
 * visibilities after the base work completes, and OnUnload releases the content before the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class DefaultHeaderViewModel : HeaderViewModel
    {
        /// <summary>
        /// These services are not used directly here: each is passed on to the title, toolbar or
        /// search item view models that this header creates.
        /// </summary>
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IWindowManager _windowManager;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IWidgetViewModelFactory _widgetViewModelFactory;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;
        private readonly IImageProviders _imageProviders;
        /// <summary>
        /// Created in the constructor around this header and exposed through Content; it later
        /// receives the toolbars' populated content.
        /// </summary>
        private readonly DefaultHeaderContent _content;

        /// <summary>
        /// Assigned only by AddToolbar, so it stays null until Initialize has run with a default
        /// header definition.
        /// </summary>
        public DefaultHeaderToolbarViewModel ViewToolbar { get; private set; }

        public DefaultHeaderToolbarViewModel ActionToolbar { get; private set; }

        public override IHeaderContent Content => _content;

        /// <summary>
        /// Maps a toolbar item id to a factory that builds a widget from that id; CreateToolbar
        /// passes this same dictionary instance to both toolbars.
        /// </summary>
        private readonly IDictionary<string, Func<string, WidgetViewModel>> _specialToolbarItemFactories =
            new Dictionary<string, Func<string, WidgetViewModel>>();

        public DefaultHeaderViewModel(ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory, IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory, IMainThreadDispatcher mainThreadDispatcher,
            ICrossDispatcher crossDispatcher, IDateTimeInfoProvider dateTimeInfoProvider,
            IWidgetViewModelFactory widgetViewModelFactory, IScriptEvaluatorFactory scriptEvaluatorFactory,
            IImageProviders imageProviders) :
            base(mainThreadDispatcher)
        {
            _commandDefinitionRepository = commandDefinitionRepository;
            _commandHandlerFactory = commandHandlerFactory;
            _windowManager = windowManager;
            _popupViewModelFactory = popupViewModelFactory;
            _crossDispatcher = crossDispatcher;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _widgetViewModelFactory = widgetViewModelFactory;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
            _imageProviders = imageProviders;

            // Registered before any toolbar is created, so the dictionary already holds the search
            // entry when either toolbar receives it.
            RegisterSpecialToolbarItemFactory("searchfield_placeholder", CreateSearchItem);
            // Created last because it takes this header as its owner.
            _content = new DefaultHeaderContent(this);
        }

        public override void Initialize()
        {
            // For any other definition type nothing is added, and both toolbar properties remain
            // null.
            if (!(BaseDefinition is IDefaultHeaderDefinition headerDefinition))
            {
                return;
            }

            // Children are added in this order: title, then view toolbar, then action toolbar.
            AddTitle(headerDefinition.Title, headerDefinition.TitleAction);
            AddToolbar(DefaultHeaderToolbarType.View, headerDefinition.ViewActions,
                headerDefinition.ViewActionFavorites, headerDefinition.ViewActionDefaults);
            AddToolbar(DefaultHeaderToolbarType.Action, headerDefinition.Actions, headerDefinition.ActionFavorites,
                headerDefinition.ActionDefaults);
        }

        public override void InitializeContent()
        {
            base.InitializeContent();

            // Dereferences both toolbars directly, so Initialize must already have created them
            // from a default header definition.
            _content.SetToolbarContent(DefaultHeaderToolbarType.View, ViewToolbar.Populate());
            _content.SetToolbarContent(DefaultHeaderToolbarType.Action, ActionToolbar.Populate());
        }

        public override async Task ApplyContext(IContext context)
        {
            // Visibilities are initialized only after the base has finished applying the context.
            await base.ApplyContext(context);
            _content.InitializeVisibilities();
        }

        public override async Task ReloadAsync()
        {
            await base.ReloadAsync();
            // Visibilities are refreshed only after the base reload has completed.
            _content.RefreshVisibilities();
        }

        private void AddTitle(ScriptableProperty<string> titleProperty,
            CommandProperty titleActionProperty)
        {
            // The header's scriptable title is wrapped in a new TitleDefinition whose alignment is
            // always centered.
            TitleDefinition titleDefinition = new TitleDefinition
            {
                Alignment = Alignment.CENTER,
                Caption = titleProperty
            };

            // The title view model shares the header content's TitleContent object.
            TitleViewModel titleViewModel = new TitleViewModel(_commandHandlerFactory, _scriptEvaluatorFactory, MainThreadDispatcher)
            {
                Content = _content.TitleContent
            };
            titleViewModel.Initialize(titleDefinition, OwnerForm);

            // A tap command is set only when the action has a non-empty id; a null action property
            // is handled by the null-conditional and skipped.
            if (!string.IsNullOrEmpty(titleActionProperty?.Id))
            {
                titleViewModel.SetTapCommand(titleActionProperty.Id);
            }

            AddChild(titleViewModel, -1);
        }

        private void AddToolbar(DefaultHeaderToolbarType toolbarType,
            IEnumerable<ActionProperty> menuActions,
            IEnumerable<ActionProperty> favoriteActions,
            IEnumerable<ActionProperty> defaultActions)
        {
            var toolbar = CreateToolbar(toolbarType);
            if (toolbar == null)
            {
                return;
            }

            // The view toolbar is aligned left and every other toolbar type is aligned right.
            var definition = new ToolbarDefinition
            {
                Alignment = toolbarType == DefaultHeaderToolbarType.View ? Alignment.LEFT : Alignment.RIGHT
            };
            toolbar.Initialize(definition, OwnerForm, menuActions, favoriteActions, defaultActions);

            // The type selects which property receives the toolbar; types without a case never get
            // here, because CreateToolbar returns null for them.
            switch (toolbarType)
            {
                case DefaultHeaderToolbarType.View:
                    ViewToolbar = toolbar;
                    break;
                case DefaultHeaderToolbarType.Action:
                    ActionToolbar = toolbar;
                    break;
            }
            AddChild(toolbar, -1);
        }

        /// <summary>
        /// Returns null for any type other than View or Action, and AddToolbar treats null as
        /// nothing to add.
        /// </summary>
        private DefaultHeaderToolbarViewModel CreateToolbar(DefaultHeaderToolbarType toolbarType)
        {
            DefaultHeaderToolbarViewModel toolbar;

            switch (toolbarType)
            {
                case DefaultHeaderToolbarType.View:
                    toolbar = new DefaultHeaderViewToolbarViewModel(_specialToolbarItemFactories,
                        _commandDefinitionRepository, _windowManager, _popupViewModelFactory, _crossDispatcher,
                        _dateTimeInfoProvider, _widgetViewModelFactory, _imageProviders);
                    break;
                case DefaultHeaderToolbarType.Action:
                    toolbar = new DefaultHeaderActionToolbarViewModel(_specialToolbarItemFactories,
                        _commandDefinitionRepository, _windowManager, _popupViewModelFactory, _crossDispatcher,
                        _dateTimeInfoProvider, _widgetViewModelFactory, _imageProviders);
                    break;
                default:
                    return null;
            }
            return toolbar;
        }

        public IEnumerable<ICommandItem> GetOverflowItems()
        {
            // Action items come before view items, and a null OverflowItems counts as empty. For
            // example, two action items and a null view list give just those two items.
            return (ActionToolbar.OverflowItems ?? Enumerable.Empty<ICommandItem>()).Concat(
                ViewToolbar.OverflowItems ?? Enumerable.Empty<ICommandItem>());
        }

        internal void RegisterSpecialToolbarItemFactory(string id, Func<string, WidgetViewModel> toolbarItemFactory)
        {
            // The indexer overwrites, so registering an id again replaces the earlier factory
            // instead of throwing.
            _specialToolbarItemFactories[id] = toolbarItemFactory;
        }

        /// <summary>
        /// The id argument is not read. Each call builds a new search view model from an empty
        /// BaseWidgetDefinition bound to the owner form.
        /// </summary>
        private ToolbarSearchViewModel CreateSearchItem(string id)
        {
            BaseWidgetDefinition definition = new BaseWidgetDefinition();
            ToolbarSearchViewModel toolbarSearchItem = new ToolbarSearchViewModel(_windowManager);
            toolbarSearchItem.Initialize(definition, OwnerForm);
            return toolbarSearchItem;
        }

        public override void OnUnload()
        {
            // The content is unloaded before the base unload runs.
            _content.OnUnload();
            base.OnUnload();
        }
    }
}
