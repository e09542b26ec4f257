using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Context.Item
{
    /// <summary>
    /// A set of data objects of a given type that have a foreign key attribute equal to another object's primary key.
    /// </summary>
    public class DependentDataObjectsContextItemDefinition : ContextItemDefinition
    {
        /// <summary>
        /// The type of the related data objects.
        /// </summary>
        public ObjectType ObjectType { get; }
        
        /// <summary>
        /// Selects the source object whose keys are used to check for dependent objects.
        /// </summary>
        public string SourceContextItemName { get; set; }
        
        /// <summary>
        /// The object type is fixed, while SourceContextItemName stays null until it is set after
        /// construction.
        /// </summary>
        public DependentDataObjectsContextItemDefinition(ObjectType objectType)
        {
            ObjectType = objectType;
        }
    }
}
