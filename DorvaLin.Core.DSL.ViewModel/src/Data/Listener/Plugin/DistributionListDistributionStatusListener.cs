/*
 * Keeps the status field of an editing distribution list to at most one value and prunes its
 * choice list based on the value the server suggested. When the definition offers exactly three
 * possible values and the server's first suggested value differs from the entry at index 0, that
 * entry is dropped. Only the entries at indexes 1 and 2 are kept as the new choices.
 */
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWDISTRIBUTION", EditingOnly = true)]
    public class DistributionListDistributionStatusListener : CoreDataObjectListenerBase
    {
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            var statusField = coreDataObject[FieldNames.EmailDistributionList.Status];
            // Cardinality is set before the count check, so it applies even when the choice list
            // is left unchanged.
            statusField.MutableDefinition.PossibleValueCardinality = PossibleValueCardinality.ZeroToOne;

            var possibleServerValues = statusField.GetValue<ISuggestedValue>();
            var possibleValues = statusField.Definition.PossibleValues;

            // Any list without exactly three entries is left as is, because the index-based
            // pruning below assumes that shape.
            if (possibleValues.Count != 3)
            {
                return;
            }

            var possibleValueEmptyItem = possibleValues.GetByIndex(0);
            var possibleValueServerItem = possibleServerValues?.Values?.FirstOrDefault();

            // Example: choices are [empty, A, B] and the server suggests A, so the choices become
            // [A, B]. If the server suggests nothing, or suggests the index 0 entry, the three
            // choices stay.
            if (possibleValueServerItem != null && !possibleValueEmptyItem.Equals(possibleValueServerItem))
            {
                var newPossibleValues = new PossibleValues
                {
                    possibleValues.GetByIndex(1),
                    possibleValues.GetByIndex(2)
                };

                statusField.MutableDefinition.PossibleValues = newPossibleValues;
            }
        }
    }
}
