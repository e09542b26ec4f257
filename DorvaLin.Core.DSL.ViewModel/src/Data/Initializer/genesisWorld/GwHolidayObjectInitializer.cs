/*
 * Fills default values on a new holiday data object through the base class's CheckRight helpers,
 * reading the current time from the injected date-time provider. The start is today's date and the
 * end is tomorrow's, with a duration of 1 and all three NoCalculate flags set to true. The Type
 * field takes the first of its possible values, or the default when there are none.
 */
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public class GwHolidayObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public GwHolidayObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            // Only the date part of Now is kept. If Now is 14:30 on day D, StartDt is midnight of
            // D and EndDt below is midnight of D+1, which matches the Duration of 1.
            CheckRightAndSetValue(coreDataObject, FieldNames.StartDt, _dateTimeInfoProvider.Now.Date);
            CheckRightAndSetValue(coreDataObject, FieldNames.EndDt, _dateTimeInfoProvider.Now.AddDays(1).Date);
            CheckRightAndSetValue(coreDataObject, FieldNames.Duration, 1);
            CheckRightAndSetValue(coreDataObject, FieldNames.Holiday.NoCalculateSa, true);
            CheckRightAndSetValue(coreDataObject, FieldNames.Holiday.NoCalculateSo, true);
            CheckRightAndSetValue(coreDataObject, FieldNames.Holiday.NoCalculateHo, true);

            CheckRightAndSetSuggestedValue(coreDataObject, FieldNames.Holiday.Type, possibleValues => possibleValues.FirstOrDefault());
        }
    }
}
