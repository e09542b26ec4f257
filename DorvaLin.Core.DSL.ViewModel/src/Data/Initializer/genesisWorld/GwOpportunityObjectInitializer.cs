/*
 * Extends the platform-independent opportunity defaults with ones specific to this variant. After
 * the inherited defaults have run, it sets the marginal return to 0 and picks the first suggested
 * value for distribution phase and status.
 */
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public sealed class GwOpportunityObjectInitializer : OpportunityObjectInitializer
    {
        public GwOpportunityObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider, ISession session)
            : base(dateTimeInfoProvider, session)
        {
        }

        /// <summary>
        /// Calling base first keeps the inherited defaults. FirstOrDefault yields the element
        /// type's default when a field offers no possible values.
        /// </summary>
        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            base.SetDefaultValuesFor(coreDataObject, parentDataObject);
            CheckRightAndSetValue(coreDataObject, (FieldName)"MARGINALRETURN", 0);
            CheckRightAndSetSuggestedValue(coreDataObject, (FieldName)"DISTRIBUTIONPHASE", possibleValues => possibleValues.FirstOrDefault());
            CheckRightAndSetSuggestedValue(coreDataObject, (FieldName)"STATUS", possibleValues => possibleValues.FirstOrDefault());
        }
    }
}
