/*
 * Turns the receipt statistic factor database field on the Gw backend into a suggestions field.
 * When the field's type name is not already INTSUGGEST, it sets that type name and supplies the
 * three integer choices -1, 0 and 1, allowing zero to N selections.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using VirtualFieldHandlerAttribute = DorvaLin.Core.Framework.Data.FieldHandler.VirtualFieldHandlerAttribute;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class ReceiptStatisticFactorFieldHandler : DatabaseExtendingFieldHandler
    {
        public ReceiptStatisticFactorFieldHandler() : base(ObjectTypeNames.Receipt, FieldNames.Receipt.StatisticFactor)
        {
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // Applied every time, even when the type name is already INTSUGGEST.
            fieldDefinition.FieldType = FieldType.Suggestions;

            // A field already typed INTSUGGEST keeps its existing possible values and cardinality.
            // Any other type name is replaced.
            if (fieldDefinition.FieldTypeName != "INTSUGGEST")
            {
                fieldDefinition.FieldTypeName = "INTSUGGEST";
                fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.ZeroToN;
                // Each entry pairs the integer that is stored with the text shown for it.
                fieldDefinition.PossibleValues = new PossibleValues(new[]
                {
                    new PossibleValue(-1, "-1"),
                    new PossibleValue(0, "0"),
                    new PossibleValue(1, "1"),
                });
            }
        }
    }
}
