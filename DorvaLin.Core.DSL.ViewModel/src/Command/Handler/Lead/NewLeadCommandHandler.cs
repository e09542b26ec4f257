/*
 * Binds the lead creation command id to the unchanged behaviour of NewCommandHandler. The class
 * declares no members of its own, so all checks, initialisation and navigation come from the base
 * class.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Command.Handler.New;
using DorvaLin.Core.DSL.ViewModel.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Lead
{
    [HandlerForCommand("smartdesign.lead.new")]
    public class NewLeadCommandHandler : NewCommandHandler
    {
        /// <summary>
        /// Every dependency is passed to the base constructor unchanged and in the same order, and
        /// none is stored here.
        /// </summary>
        public NewLeadCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectInitializerFactory dataObjectInitializerFactory, IRecordNavigationFactory recordNavigationFactory, INavigationService navigationService, INavigationHelper navigationHelper, IScriptFactory scriptFactory, IDataObjectRepository dataObjectRepository)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory, dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper, scriptFactory, dataObjectRepository)
        {
        }
    }
}
