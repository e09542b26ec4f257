/*
 * Presents the integer URGENCY field of GWPHONECALL as a suggestions field with string keys. Reads
 * turn the stored number into decimal text, and writes parse the text back, with 1 as the fallback
 * both ways.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class PhoneCallUrgencyFieldHandler : DelegatingFieldHandler<string, int?>
    {
        public override ObjectTypeName ObjectTypeName => "GWPHONECALL";

        public override FieldType FieldType => FieldType.Suggestions;
        public override CustomFieldType CustomFieldType => CustomFieldType.None;
        
        public override FieldName DelegatedFieldName => "URGENCY";

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // Keys "0" to "3" match the text GetValue produces for stored urgencies 0 to 3, so a
            // stored value selects its entry.
            fieldDefinition.PossibleValues = new PossibleValues(new[]
            {
                new PossibleValue("0", Strings.PhoneCallUrgencyLow, null, null),
                new PossibleValue("1", Strings.PhoneCallUrgencyNormal, null, null),
                new PossibleValue("2", Strings.PhoneCallUrgencyUrgent, null, null),
                new PossibleValue("3", Strings.PhoneCallUrgencyHigh, null, null)
            });
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.ZeroToOne;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var value = GetDelegatedFieldValue(dataObject);
            // A null stored urgency shows as "1", the key with the PhoneCallUrgencyNormal label. A
            // stored 2 becomes "2".
            return value?.ToString() ?? "1";
        }

        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
        {
            // Null, empty or non-numeric text fails the parse and stores 1. Numeric text outside
            // the listed keys, such as "7", is stored as 7.
            if (!int.TryParse(value, out var urgency))
            {
                urgency = 1;
            }
            SetDelegatedFieldValue(dataObject, urgency);
        }
    }
}
