using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A header for a specific entity type that can be searched using the back-end's ESB ObjectQuery.
    /// </summary>
    public class DataObjectMassDataContextItemDefinition : MassDataContextItemDefinition
    {
        /// <summary>
        /// The object type of the query
        /// </summary>
        public ObjectType ObjectType { get; }

        /// <summary>
        /// Optional. A custom title in the mass data view.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The object type is fixed. Title and the inherited Summary, Query and Table stay null
        /// until they are set.
        /// </summary>
        public DataObjectMassDataContextItemDefinition(ObjectType objectType)
        {
            this.ObjectType = objectType;
        }
    }
}
