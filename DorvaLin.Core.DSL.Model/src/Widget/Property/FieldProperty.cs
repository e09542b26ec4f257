/*
 * Splits a field reference into an optional context item name and a field name.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class FieldProperty : AbstractProperty
    {
        public string ContextItemName { get; }
        public FieldName Name { get; }

        public FieldProperty(string fieldReference) : base(fieldReference)
        {
            // Null or empty input leaves both ContextItemName and Name null.
            if (string.IsNullOrEmpty(fieldReference))
            {
                return;
            }

            // The split happens at the first dot: "order.customer.name" gives context item "order"
            // and name "customer.name", while "name" alone leaves the context item null.
            int dotIndex = fieldReference.IndexOf('.');
            if (dotIndex < 0)
            {
                Name = fieldReference;
            }
            else
            {
                ContextItemName = fieldReference.Substring(0, dotIndex);
                Name = fieldReference.Substring(dotIndex + 1);
            }
        }
    }
}
