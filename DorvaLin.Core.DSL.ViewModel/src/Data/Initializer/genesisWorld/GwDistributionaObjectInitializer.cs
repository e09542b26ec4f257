/*
 * Fills the two distribution fields with defaults once the base initializer's own defaults have
 * been awaited, writing each one through CheckRightAndSetValue. The product name comes from the
 * injected IAppSpecificStrings. The status is drawn from the values the base class's
 * ExtractSuggestedValueOf yields for DISTRIBUTIONSTATUS.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    /// <summary>
    /// Uses the product name directly as the distribution type, and the first suggested status,
    /// unlike the TortaVel variant, which maps display ids.
    /// </summary>
    public class GwDistributionaObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IAppSpecificStrings _appSpecificStrings;

        public GwDistributionaObjectInitializer(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAppSpecificStrings appSpecificStrings) : base(objectTypeDefinitionRepository)
        {
            _appSpecificStrings = appSpecificStrings;
        }

        protected override async Task SetDefaultValuesAsync(ICoreDataObject coreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
        {
            await base.SetDefaultValuesAsync(coreDataObject, ancestorCoreDataObjectCollection);

            // No lookup against the field's possible values happens here, so the product name
            // string is passed on exactly as provided.
            CheckRightAndSetValue(coreDataObject, "DISTRIBUTIONTYPE", _appSpecificStrings.ProductName);
            // Only the first suggestion is used; when there is none, FirstOrDefault yields null,
            // and that null is what CheckRightAndSetValue receives.
            CheckRightAndSetValue(coreDataObject, "DISTRIBUTIONSTATUS", ExtractSuggestedValueOf(coreDataObject, "DISTRIBUTIONSTATUS").FirstOrDefault());
        }
    }
}
