/*
 * Sets defaults for a new distribution list. After the base defaults, the type field gets the
 * backend handler's native list type and the status field gets a suggested value taken from its
 * allowed values.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.Backend.Services.DistributionLists;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public class GwDistributionListObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IBackendDistributionListHandler _backendDistributionListHandler;

        public GwDistributionListObjectInitializer(IBackendDistributionListHandler backendDistributionListHandler)
        {
            _backendDistributionListHandler = backendDistributionListHandler;
        }

        protected override async Task SetDefaultValuesAsync(ICoreDataObject coreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
        {
            // The base defaults are awaited first, so the two fields below are set only after they
            // have finished.
            await base.SetDefaultValuesAsync(coreDataObject, ancestorCoreDataObjectCollection);

            CheckRightAndSetValue(coreDataObject, "DISTRIBUTIONTYPE", _backendDistributionListHandler.NativeDistributionListType);

            // Get the first status from the possible values
            CheckRightAndSetSuggestedValue(
                coreDataObject,
                "DISTRIBUTIONSTATUS",
                possibleValues =>
                {
                    // FirstOrDefault gives the first allowed status, or the element type's default
                    // (null for reference types) when the list is empty.
                    return possibleValues.FirstOrDefault();
                });
        }
    }
}
