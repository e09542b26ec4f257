/*
 * Accessor for the recurrence period start and end dates of an appointment. Their value can never
 * be removed, so the date-time field view model offers no Remove button for them.
 */
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors
{
    public class RecurrenceRangeDateFieldWidgetValueAccessor : DateTimeFieldWidgetValueAccessorBase
    {
        public override bool ValueRemovable => false;

        public RecurrenceRangeDateFieldWidgetValueAccessor(IDateFormatter dateFormatter, IDateTimeInfoProvider dateTimeInfoProvider, ICoreField coreField) : base(dateFormatter, dateTimeInfoProvider, coreField)
        {
        }
    }
}
