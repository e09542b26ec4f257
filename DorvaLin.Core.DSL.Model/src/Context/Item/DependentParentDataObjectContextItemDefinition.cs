using System.Linq;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A dependent object that refers to another object by its own foreign keys.
    /// </summary>
    public class DependentParentDataObjectContextItemDefinition : ContextItemDefinition
    {
        /// <summary>
        /// The context item to get object data from
        /// </summary>
        public string SourceContextItemName { get; set; }

        /// <summary>
        /// The context item's obejct-type
        /// </summary>
        public ObjectType TargetObjectType { get; set; }
    }
}
