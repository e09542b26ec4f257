using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    /// <summary>
    /// Renders a list widget with a visual consisting of tables.
    /// </summary>
    public class DossierListViewModel : CompositeWidgetViewModel<IDossierListDefinition>, IInlinedChildOwnerWidgetViewModel
    {
        /// <summary>
        /// <see cref="IMainThreadDispatcher"/>.
        /// </summary>
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// The repository of <see cref="ICommandDefinition"/>s.
        /// </summary>
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;

        /// <summary>
        /// The factory for creating <see cref="ICommandHandler"/>s.
        /// </summary>
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        /// <summary>
        /// Provider of image metadata.
        /// </summary>
        private readonly Resource.ImageProviders.IImageProviders _imageProviders;

        /// <summary>
        /// Sets the favorite mark.
        /// </summary>
        private readonly IFavorizingHandler _favorizingHandler;

        /// <summary>
        /// The radial menu view model factory.
        /// </summary>
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;

        /// <summary>
        /// Provides handling for navigation and popping up dialogues.
        /// </summary>
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// For managing the action <see cref="CommandActionButtonViewModel"/>.
        /// </summary>
        private readonly CommandActionButtonViewModel _commandActionButtonViewModel;

        /// <summary>
        /// Initializes.
        /// </summary>
        /// <param name="mainThreadDispatcher"><see cref="IMainThreadDispatcher"/>.</param>
        /// <param name="commandDefinitionRepository">The repository of <see cref="ICommandDefinition"/>s.</param>
        /// <param name="commandHandlerFactory">The factory for creating <see cref="ICommandHandler"/>s.</param>
        /// <param name="imageProviders">Provider of image meta data.</param>
        /// <param name="favorizingHandler">Sets the favorite mark.</param>
        /// <param name="radialMenuViewModelFactory">The radial menu view model factory.</param>
        /// <param name="windowManager">Provides handling for navigation and popping up dialogues.</param>
        /// <param name="commandActionButtonViewModel">For managing the action <see cref="CommandActionButtonViewModel"/>.</param>
        public DossierListViewModel(IMainThreadDispatcher mainThreadDispatcher,
                                    ICommandDefinitionRepository commandDefinitionRepository,
                                    ICommandHandlerFactory commandHandlerFactory,
                                    Resource.ImageProviders.IImageProviders imageProviders,
                                    IFavorizingHandler favorizingHandler,
                                    IRadialMenuViewModelFactory radialMenuViewModelFactory,
                                    IWindowManager windowManager,
                                    CommandActionButtonViewModel commandActionButtonViewModel)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _commandDefinitionRepository = commandDefinitionRepository;
            _commandHandlerFactory = commandHandlerFactory;
            _imageProviders = imageProviders;
            _favorizingHandler = favorizingHandler;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _windowManager = windowManager;
            _commandActionButtonViewModel = commandActionButtonViewModel;
        }

        /// <summary>
        /// Overrides <see cref="WidgetViewModel.Initialize"/> to add an embedded list as child widget.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The dossier list shows its content through an embedded list child. The child's
            // definition copies the list's caption, data source, state conditions and focus;
            // ItemsShown becomes MaxItemsShown, and the headline uses the widget headline
            // template.
            var embeddedListDefinition = new EmbeddedListDefinition
                                         {
                                             Caption = Definition.Caption,
                                             DataSource = Definition.DataSource,
                                             Visibility = Definition.Visibility,
                                             Enablement = Definition.Enablement,
                                             ReadOnly = Definition.ReadOnly,
                                             Focus = Definition.Focus,
                                             MaxItemsShown = Definition.ItemsShown,
                                             ExtendedListEntryMode = ExtendedListEntryMode.UseWidgetHeadlineTemplate
                                         };
            // The child receives the same services as this widget, including the shared action
            // button view model. The child is registered under the same owner form.
            var embeddedListViewModel = new EmbeddedListViewModel(_mainThreadDispatcher,
                                                                  _commandDefinitionRepository,
                                                                  _commandHandlerFactory,
                                                                  _imageProviders,
                                                                  _favorizingHandler,
                                                                  _radialMenuViewModelFactory,
                                                                  _windowManager,
                                                                  _commandActionButtonViewModel);

            // Registering the child happens after base.Initialize, so Definition and OwnerForm are
            // available here.
            AddChildWidget(embeddedListViewModel, embeddedListDefinition, OwnerForm);
        }
    }
}
