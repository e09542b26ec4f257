/*
 * For the Gw backend, opens a map for an address list by navigating to the OpenMap intent with the
 * list's view exported as the main context. CanExecute and ExecuteAsync each read the
 * ViewContentMassDataContextItem from ExecutionContext. The command is available only for the
 * address object type, and only while the session does not hide maps.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// Command handler that shows a given record in the openmaps app
    /// </summary>
    [HandlerForCommand("smartdesign.map.show_records_in_map", Backend = XrmBackend.Gw)]
    public class ShowRecordsInMapCommandHandlerGw : CommandHandler
    {
        private readonly INavigationService _navigationService;
        private readonly ISession _session;

        public ShowRecordsInMapCommandHandlerGw(INavigationService navigationService, ISession session)
        {
            _navigationService = navigationService;
            _session = session;
        }
        
        /// <summary>
        /// A missing Maps settings section counts as not hidden, so the command stays available.
        /// </summary>
        private bool HideMaps => _session.Settings.Maps?.Hide ?? false;

        public override CommandCanExecuteState CanExecute()
        {
            // The null-conditional chain makes a missing item or object type compare unequal to
            // ObjectTypeNames.Address, so such items are not executable.
            if (!ExecutionContext.TryGetSourceObject<ViewContentMassDataContextItem>(out var viewContentMassDataContextItem) || 
                viewContentMassDataContextItem?.ObjectType?.Name != ObjectTypeNames.Address || HideMaps)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            if (!ExecutionContext.TryGetSourceObject<ViewContentMassDataContextItem>(out var viewContentMassDataContextItem))
            {
                return Task.FromResult(CommandResult.Failure);
            }
            
            // This is the only viable way to get a view here. "RootWidgets" is null for this kind of form...
            if (viewContentMassDataContextItem.View == null)
            {
                return Task.FromResult(CommandResult.Failure);
            }
            
            // A new ViewObjectContextItem is built from an empty definition and pointed at the
            // list's view. The map therefore receives this item carrying the view, not the list
            // context item itself.
            var exportedContextItem = new ViewObjectContextItem();
            exportedContextItem.Initialize(new DorvaLin.Core.DSL.Model.Context.Item.ViewObjectContextItemDefinition());
            exportedContextItem.SetSourceView(viewContentMassDataContextItem.View);

            // Success is returned once navigation has been requested. The result does not depend
            // on what the map form does with the exported item.
            _navigationService.Navigate(
                ExecutionContext.SourceForm,
                new IntentProperty("dorvalin.maps.OpenMap"),
                new NavigationOptions(NavigationFlags.None).WithExportedContext(context => context.ExportMain(exportedContextItem)));

            return Task.FromResult(CommandResult.Success);
        }
    }
}
