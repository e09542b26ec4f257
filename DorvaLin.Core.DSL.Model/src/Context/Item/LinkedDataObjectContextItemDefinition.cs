using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A data object loaded from a relationship.
    /// </summary>
    public class LinkedDataObjectContextItemDefinition : ContextItemDefinition
    {
        /// <summary>
        /// The context item to get this relationship for.
        /// </summary>
        public string SourceContextItemName { get; set; }

        /// <summary>
        /// The relationship path defined in the data model, which is used to locate the linked object.
        /// </summary>
        public FieldName LinkFieldName { get; set; }
    }
}
