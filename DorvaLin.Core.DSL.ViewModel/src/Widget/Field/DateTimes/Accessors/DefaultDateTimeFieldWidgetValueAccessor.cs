/*
 * Default date-time accessor. The value can be removed for any field except StartDt and EndDt, and
 * the date-time field view model uses that to decide whether to offer a Remove button.
 */
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.DateTimes.Accessors
{
    public class DefaultDateTimeFieldWidgetValueAccessor : DateTimeFieldWidgetValueAccessorBase
    {
        public override bool ValueRemovable => CoreField.FieldName != FieldNames.StartDt && CoreField.FieldName != FieldNames.EndDt;
        public DefaultDateTimeFieldWidgetValueAccessor(IDateFormatter dateFormatter, IDateTimeInfoProvider dateTimeInfoProvider, ICoreField coreField) : base(dateFormatter, dateTimeInfoProvider, coreField)
        {
        }
    }
}
