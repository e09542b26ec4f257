/*
 * Handles its command key with the generic new-record flow of NewCommandHandler and changes one
 * thing: the new record starts with IS_LEAD set to true. Type resolution, initializers and
 * navigation are left to the base. No source record or connection check is involved here.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Handler.New;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Lead
{
	[HandlerForCommand("custom.leaderfassung.new_leaderfassung")]
	public class NewOpportunityBasedLeadCommandHandler : NewCommandHandler
	{
		public NewOpportunityBasedLeadCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectInitializerFactory dataObjectInitializerFactory, IRecordNavigationFactory recordNavigationFactory, INavigationService navigationService, INavigationHelper navigationHelper, IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository) : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory, dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper, scriptContextRepository, dataObjectRepository)
		{
		}

		protected override Task<bool> ConfigureInitializationParametersBuilderAsync(DataObjectInitializationParametersBuilder initializationParametersBuilder, ObjectType objectType)
		{
			// Only this one field is preset. The cast turns the literal into a FieldName key, and
			// the stored value is the boolean true.
			initializationParametersBuilder.SetFieldValue((FieldName)"IS_LEAD", true);
			// Nothing here can fail or wait, so an already completed task holding true is returned
			// to signal success to the base.
			return Task.FromResult(true);
		}
	}
}
