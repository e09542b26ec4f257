using System.Linq;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A data object extracted from another context item data object.
    /// </summary>
    public class ParentDataObjectContextItemDefinition : ContextItemDefinition
    {
        /// <summary>
        /// Selects the source object whose keys are used to check for dependent objects.
        /// </summary>
        public string SourceContextItemName { get; set; }

        /// <summary>
        /// The factory creates this item without arguments, so this property, like
        /// SourceContextItemName and LinkAttribute, stays null until the reader sets it. Level
        /// stays null unless a value is given.
        /// </summary>
        public ObjectType ObjectType { get; set; }

        /// <summary>
        /// Optional. An attribute in the source data object used to retrieve the target data object.
        /// </summary>
        public string LinkAttribute { get; set; }

        /// <summary>
        /// If not set a unique ancestor of the object type will be searched for. Otherwise the object type will serve as reference, 
        /// this value will then apply in case there is more than one object having that object type as ancestor and yourself not having concrete references to one of the them(filter) 
        /// If multiple ancestors with the same (shortest) distance are found, an error will be produced.
        /// </summary>
        public int? Level { get; set; }
    }
}
