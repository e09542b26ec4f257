/*
 * Lets the user pick a product and assign it to the object the command was invoked on.
 * ExecuteAsync builds a fresh product mass-data context item from five of the injected services.
 * It then hands that item to the object selector. A picked object is passed to the opportunity
 * position helper along with the command's source object. A known association error is reported in
 * a hint dialog and turns the command result into Failure.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("smartdesign.opportunity.open_selectable_products")]
    public class OpenSelectableProductsCommandHandler
        : CommandHandler
    {
        #region Attributes

        /// <summary>
        /// Constructor-injected collaborators: five are passed to the context item, while the
        /// selector, position helper and dialog manager are used by the private methods.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ICoreDataObjectSelector _coreDataObjectSelector;
        private readonly IOpportunityPositionHelper _opportunityPositionHelper;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ITeamFilterFactory _teamFilterFactory;
        private readonly IDialogManager _dialogManager;

        #endregion

        #region Constructor

        public OpenSelectableProductsCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, ICoreDataObjectSelector coreDataObjectSelector, IOpportunityPositionHelper opportunityPositionHelper, IServerFeatureSet serverFeatureSet, ITeamFilterFactory teamFilterFactory, IDialogManager dialogManager)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _coreDataObjectSelector = coreDataObjectSelector;
            _opportunityPositionHelper = opportunityPositionHelper;
            _serverFeatureSet = serverFeatureSet;
            _teamFilterFactory = teamFilterFactory;
            _dialogManager = dialogManager;
        }

        #endregion

        #region Public methods and operators

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // A new context item is created on every execution, so no selection state carries over
            // between runs.
            var contextItem = new ProductMassDataContextItem(
            _backend, _coreDataObjectFactory, _objectTypeDefinitionRepository, _serverFeatureSet, _teamFilterFactory);

            // Initialize is called with a default definition before the item reaches the selector.
            contextItem.Initialize(new MassDataContextItemDefinition());

            // The selection flow is run through InteractableTaskExecutor.YieldAndAwaitAsync, and
            // its Success or Failure becomes this command's result.
            return await InteractableTaskExecutor.YieldAndAwaitAsync(OpenProductSelectorAsync(contextItem));
        }

        #endregion

        #region Private methods and operators

        private async Task<CommandResult> OpenProductSelectorAsync(ProductMassDataContextItem contextItem)
        {
            // The command definition's label is used when present; a missing definition or label
            // falls back to an empty string.
            var selectedObject =
                await _coreDataObjectSelector.SelectAsync(ExecutionContext.SourceForm, contextItem, Definition?.Label ??
                    string.Empty);

            // A null selection skips applying entirely and yields Failure.
            if (selectedObject != null)
            {
                if (await ApplyProductAsync(selectedObject))
                {
                    return CommandResult.Success;
                }
            }

            return CommandResult.Failure;
        }

        /// <summary>
        /// Returns true only when the source object is an IDependentCoreDataObject and the helper
        /// finishes; exceptions other than the association exception propagate to the caller.
        /// </summary>
        private async Task<bool> ApplyProductAsync(ICoreDataObject productCoreDataObject)
        {
            IDependentCoreDataObject dependentCoreDataObject;
            if (ExecutionContext.TryGetSourceObject(out dependentCoreDataObject))
            {
                try
                {
                    await _opportunityPositionHelper.ApplyProductToPositionAsync(dependentCoreDataObject, productCoreDataObject);

                    return true;
                }
                catch (OpportunityPositionProductAssociationException ex)
                {
                    // An empty or null message is replaced by the generic unknown-error text;
                    // after the dialog closes the method returns false.
                    await _dialogManager.ShowDialogAsync(Strings.DialogHintTitle, string.IsNullOrEmpty(ex.ErrorMessageToDisplay) ? Strings.ErrorMessageUnknownError : ex.ErrorMessageToDisplay);
                }
            }

            return false;
        }

        #endregion
    }
}
