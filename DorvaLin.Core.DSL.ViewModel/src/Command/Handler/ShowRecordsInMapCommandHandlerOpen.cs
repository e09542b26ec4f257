/*
 * For the Open backend, opens a map for an address list by exporting a trimmed copy of the form's
 * primary ViewContentMassDataContextItem to the OpenMap intent. Unlike the Gw variant, it finds
 * the context item through the source form's Context rather than ExecutionContext. Each check
 * calls GetContextItem again.
 */
using VelreRa.Extensions;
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
    /// Command handler that shows a given record in the crossopenmaps app
    /// </summary>
    [HandlerForCommand("smartdesign.map.show_records_in_map", Backend = XrmBackend.Open)]
    public class ShowRecordsInMapCommandHandlerOpen : CommandHandler
    {
        private readonly INavigationService _navigationService;

        public ShowRecordsInMapCommandHandlerOpen(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        
        protected override bool IsExecutable(Framework.Form.IFormViewModel sourceForm, Framework.Widget.WidgetViewModel sourceWidget)
        {
            return base.IsExecutable(sourceForm, sourceWidget) && GetContextItem(sourceForm) != null && IsSupportedObjectType(sourceForm);
        }
        
        protected override void Execute(Framework.Form.IFormViewModel sourceForm, Framework.Widget.WidgetViewModel sourceWidget)
        {   
            // The query is rewritten on the object returned by Clone, not on the form's own item.
            // If Clone yields null or another type, the command does nothing.
            var clonedContextItem = GetContextItem(sourceForm)?.Clone();
            if (!(clonedContextItem is ViewContentMassDataContextItem contextItemToExport))
            {
                return;
            }
            
            // Explicitly remove some references from this context item
            contextItemToExport.Query = new Query
            {
                // Move over the filter and ordering and remove anything else
                Filter = contextItemToExport.Query?.Filter,
                TeamFilter = contextItemToExport.Query?.TeamFilter,
                OrderBy = contextItemToExport.Ordering
            };

            // The closure captures contextItemToExport, so the exported item is the trimmed clone.
            _navigationService.Navigate(
                sourceForm,
                new IntentProperty("smartdesign.map.OpenMap"),
                new NavigationOptions(NavigationFlags.None).WithExportedContext(context => context.ExportMain(contextItemToExport)));
        }

        /// <summary>
        /// Returns null when the form, its Context, or a primary item of this type is missing;
        /// IsExecutable treats that as not executable.
        /// </summary>
        private static ViewContentMassDataContextItem GetContextItem(Framework.Form.IFormViewModel sourceForm)
        {
            if (sourceForm?.Context == null || !sourceForm.Context.TryGetPrimary<ViewContentMassDataContextItem>(out var contextItem))
            {
                return null;
            }

            return contextItem;
        }
        
        private bool IsSupportedObjectType(Framework.Form.IFormViewModel sourceForm)
        {
            // The string is converted to ObjectTypeName for the comparison. A null item or object
            // type gives null, which never equals it, so the result is false.
            return GetContextItem(sourceForm)?.ObjectType?.Name == ((ObjectTypeName)"ADDRESS");
        }
    }
}
