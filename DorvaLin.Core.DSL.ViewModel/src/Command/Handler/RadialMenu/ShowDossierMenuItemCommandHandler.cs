/*
 * Handles the radial menu item that shows a record's dossier. It resolves the full core data
 * object through an accessor taken from the execution context and builds a dossier mass-data
 * context item from it. It then navigates from the source form to the "smartdesign.base.ShowTable"
 * intent, exporting that item as the main context. Each step returns null on failure, and the next
 * step turns null into a no-op. A missing accessor or a failed load therefore ends without
 * navigation, yet the command still reports Success.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
    [HandlerForCommand("smartdesign.base.menuitem_show_dossier_of_record")]
    public class ShowDossierMenuItemCommandHandler : CommandHandler
    {
        #region Fields

        private readonly IContextItemFactory _contextItemFactory;
        private readonly INavigationService _navigationService;
        private readonly IDataObjectRepository _dataObjectRepository;

        #endregion

        #region Constructors

        public ShowDossierMenuItemCommandHandler(IContextItemFactory contextItemFactory, INavigationService navigationService, IDataObjectRepository dataObjectRepository)
        {
            _contextItemFactory = contextItemFactory;
            _navigationService = navigationService;
            _dataObjectRepository = dataObjectRepository;
        }

        #endregion

        #region Methods

        /// <Inheritdoc />
        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // May be null. In that case the next two calls do nothing, and no navigation happens.
            var coreDataObject = await GetCoreDataObjectAsync();
            var dossierContextItem = CreateDossierMassDataContextItem(coreDataObject);

            NavigateToDossierTable(dossierContextItem);

            return CommandResult.Success;
        }

        private async Task<ICoreDataObject> GetCoreDataObjectAsync()
        {
            // Without an accessor in the execution context there is nothing to load, so null is
            // returned.
            if (!ExecutionContext.TryGetSourceObject<Util.ICompleteCoreDataObjectAccessor>(out var coreDataObjectAccessor))
            {
                return null;
            }

            ICoreDataObject coreDataObject;

            // Any exception from the load is caught and turned into null instead of failing the
            // command.
            try
            {
                coreDataObject = await coreDataObjectAccessor.GetAsync(_dataObjectRepository);
            }
            catch (Exception)
            {
                return null;
            }

            return coreDataObject;
        }

        private IMassDataContextItem CreateDossierMassDataContextItem(ICoreDataObject coreDataObject)
        {
            if (coreDataObject == null)
            {
                return null;
            }

            // Only reached with a loaded object; the dossier item is built from the complete core
            // data object.
            return _contextItemFactory.CreateDossierMassDataContextItem(coreDataObject);
        }

        private void NavigateToDossierTable(IMassDataContextItem dossierContextItem)
        {
            if (dossierContextItem == null)
            {
                return;
            }

            // ExportMain hands the dossier item to the target view as its main context, which is
            // how the table knows which record's dossier to list.
            var options = new NavigationOptions().WithExportedContext(context => context.ExportMain(dossierContextItem));
            // Unlike the position commands, this intent carries no explicit form state.
            _navigationService.Navigate(ExecutionContext.SourceForm, new Model.Widget.Property.IntentProperty("smartdesign.base.ShowTable"), options);
        }

        #endregion
    }
}
