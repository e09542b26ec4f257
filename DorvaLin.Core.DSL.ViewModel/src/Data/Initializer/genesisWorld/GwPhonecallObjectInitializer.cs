/*
 * Extends the platform-independent phone-call defaults: after the inherited defaults run, the
 * STATE field takes the last of its suggested values.
 */
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public sealed class GwPhonecallObjectInitializer : PhonecallObjectInitializer
    {
        public GwPhonecallObjectInitializer(
            IDateTimeInfoProvider dateTimeInfoProvider,
            IDurationConverter durationConverter)
            : base(dateTimeInfoProvider, durationConverter)
        {
        }

        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            base.SetDefaultValuesFor(coreDataObject, parentDataObject);
            // Unlike the sibling initializers, which take the first entry, this takes the last
            // possible value. LastOrDefault yields the default on an empty list.
            CheckRightAndSetSuggestedValue(coreDataObject, (FieldName)"STATE", possibleValues => possibleValues.LastOrDefault());
        }
    }
}
