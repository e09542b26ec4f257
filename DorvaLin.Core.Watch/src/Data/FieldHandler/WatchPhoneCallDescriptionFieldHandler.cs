/*
 * Computes the default description of a phone call from its Start and End fields, which are
 * declared as dependencies and read from dependentFields.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.Watch.Data.FieldHandler
{
    public class WatchPhoneCallDescriptionFieldHandler : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.PhoneCall;
        public override FieldName FieldName => FieldNames.DefaultDescription;
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.PhoneCall.Start,
            FieldNames.PhoneCall.End
        );

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            System.DateTime? phoneCallStart = dependentFields.GetValue<System.DateTime?>(FieldNames.PhoneCall.Start);
            System.DateTime? phoneCallEnd = dependentFields.GetValue<System.DateTime?>(FieldNames.PhoneCall.End);

            // A missing start or end yields an empty string instead of a partial range.
            if (!phoneCallStart.HasValue || !phoneCallEnd.HasValue)
            {
                return string.Empty;
            }

            // Compares only the calendar dates; times do not affect which format is chosen.
            if (phoneCallStart.Value.Date == phoneCallEnd.Value.Date)
            {
                // Same day: one date, then both times, e.g. start 14:00 and end 14:20 give "<date>
                // 14:00 – 14:20".
                return $"{phoneCallStart:d} {phoneCallStart:t} – {phoneCallEnd:t}";
            }

            // Across days, both bounds carry their own date and time.
            return $"{phoneCallStart:d} {phoneCallStart:t} – {phoneCallEnd:d} {phoneCallEnd:t}";
        }
    }
}
