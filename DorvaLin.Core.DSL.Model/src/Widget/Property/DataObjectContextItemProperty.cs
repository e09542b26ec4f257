/*
 * Marks a context item reference as a data object; it adds no members to its base.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class DataObjectContextItemProperty:ContextItemProperty
    {
        public DataObjectContextItemProperty(string contextItemName) : base(contextItemName)
        {
        }
    }
}
