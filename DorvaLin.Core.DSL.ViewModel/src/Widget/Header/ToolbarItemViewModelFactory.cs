using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    /// <summary>
    /// Default implementation of <see cref="IToolbarItemViewModelFactory"/>.
    /// </summary>
    public class ToolbarItemViewModelFactory : IToolbarItemViewModelFactory
    {
        /// <summary>
        /// For evaluating button visibility.
        /// </summary>
        private readonly IContextMatcher _contextMatcher;

        /// <summary>
        /// For executing actions.
        /// </summary>
        private readonly ICrossDispatcher _crossDispatcher;

        /// <summary>
        /// The repository of <see cref="ICommandDefinition"/>s to retrieve <see cref="ICommandDefinition"/> to join them with the UI.
        /// </summary>
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;

        /// <summary>
        /// The handler factory to create a command handler for execution.
        /// </summary>
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        /// <summary>
        /// Provider of date time info.
        /// </summary>
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        /// <summary>
        /// Resolves the buttons' icons.
        /// </summary>
        private readonly IImageProviders _imageProviders;

        /// <summary>
        /// Initializes.
        /// </summary>
        /// <param name="contextMatcher">For evaluating button visibility.</param>
        /// <param name="crossDispatcher">For executing actions.</param>
        /// <param name="commandDefinitionRepository">The repository of <see cref="ICommandDefinition"/>s.</param>
        /// <param name="commandHandlerFactory">The handler factory to create a command handler for execution.</param>
        /// <param name="dateTimeInfoProvider">Provider of date time info.</param>
        /// <param name="imageProviders">Resolves the buttons' icons.</param>
        public ToolbarItemViewModelFactory(IContextMatcher contextMatcher,
                                           ICrossDispatcher crossDispatcher,
                                           ICommandDefinitionRepository commandDefinitionRepository,
                                           ICommandHandlerFactory commandHandlerFactory,
                                           IDateTimeInfoProvider dateTimeInfoProvider,
                                           IImageProviders imageProviders)
        {
            _contextMatcher = contextMatcher;
            _crossDispatcher = crossDispatcher;
            _commandDefinitionRepository = commandDefinitionRepository;
            _commandHandlerFactory = commandHandlerFactory;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _imageProviders = imageProviders;
        }

        /// <summary>
        /// Creates a <see cref="ToolbarCommandButtonViewModel"/> in case it is available in this state of the <see cref="IFormViewModel"/>.
        /// </summary>
        /// <param name="ownerForm">The owner <see cref="IFormViewModel"/>.</param>
        /// <param name="definition">The button definition.</param>
        /// <returns>The new button or <see langword="null"/>.</returns>
        public ToolbarCommandButtonViewModel CreateCommandButton(IFormViewModel ownerForm, IToolbarCommandButtonDefinition definition)
        {
            // A null definition or command yields a null context for the matcher. The cast throws
            // if the command is some other property type. When the context does not match the
            // form's context and mode, no button is created.
            if (!_contextMatcher.Matches(ownerForm.Context, ownerForm.Mode, ((HeaderActionProperty)definition?.Command)?.Context))
            {
                return null;
            }

            // The definition is used only for this check. The new button does not receive the
            // definition.
            return new ToolbarCommandButtonViewModel(_crossDispatcher, _commandDefinitionRepository, _commandHandlerFactory, _dateTimeInfoProvider, _imageProviders);
        }
    }
}
