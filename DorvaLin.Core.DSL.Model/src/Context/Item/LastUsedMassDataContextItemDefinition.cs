using System.Linq;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A header that shows recently accessed object from the local device
    /// </summary>
    public class LastUsedMassDataContextItemDefinition : MassDataContextItemDefinition
    {
        /// <summary>
        /// The type of objects shown in the header.
        /// </summary>
        public ObjectType ObjectType { get; }

        /// <summary>
        /// Optional. A custom title in the mass data view.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The object type is fixed at construction. Title and the inherited mass-data properties
        /// stay null until they are set.
        /// </summary>
        public LastUsedMassDataContextItemDefinition(ObjectType objectType)
        {
            ObjectType = objectType;
        }
    }
}
