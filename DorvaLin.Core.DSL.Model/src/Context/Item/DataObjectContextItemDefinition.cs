using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A data object, for which the back-end server can provide detail data (attributes and relations).
    /// </summary>
    public class DataObjectContextItemDefinition : ContextItemDefinition
    {
        /// <summary>
        /// Gets the object-type of the data object context item.
        /// </summary>
        public ObjectType ObjectType { get; }

        /// <summary>
        /// Optional. A query constraint for one of the object's fields, such as EMPLOYEEID = "1234567"
        /// </summary>
        public Constraint.ConstraintDefinition Constraint { get; set; }

        /// <summary>
        /// The object type is fixed at construction. The constraint stays null until the reader
        /// sets it.
        /// </summary>
        public DataObjectContextItemDefinition(ObjectType objectType)
        {
            ObjectType = objectType;
        }
    }
}
