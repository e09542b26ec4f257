/*
 * Initializes distribution lists. After the base defaults, it suggests a distribution type
 * matching the backend handler's native list type and a status of "Preparing". Each is looked up
 * by display id among the field's possible values through CheckRightAndSetSuggestedValue.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.Backend.Services.DistributionLists;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
	/// <summary>
	/// Klasse zur Initialisierung von Verteilern
	/// </summary>
	public class TortaVelDistributionListObjectInitializer : ObjectTypeInitializerBase
	{
		private readonly IBackendDistributionListHandler _backendDistributionListHandler;

		public TortaVelDistributionListObjectInitializer(IBackendDistributionListHandler backendDistributionListHandler)
		{
			_backendDistributionListHandler = backendDistributionListHandler;
		}

		protected override async Task SetDefaultValuesAsync(ICoreDataObject coreDataObject,
			IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
		{
			// Awaited first, so the two suggestions below are applied after the base defaults.
			await base.SetDefaultValuesAsync(coreDataObject, ancestorCoreDataObjectCollection);
			// The lambda reads NativeDistributionListType from the handler at the moment it runs
			// and searches the possible values by display id.
			CheckRightAndSetSuggestedValue(coreDataObject, (FieldName)"DISTRIBUTIONTYPE", possibleValues =>
				possibleValues.FindByDisplayId(_backendDistributionListHandler.NativeDistributionListType)
			);
			CheckRightAndSetSuggestedValue(coreDataObject, (FieldName)"DISTRIBUTIONSTATUS", possibleValues =>
				possibleValues.FindByDisplayId("Preparing")
			);
		}
	}
}
