/*
 * Creates a context item definition from a context item type name and an object type.
 */
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.Model.Context
{
    public interface IContextItemDefinitionFactory
    {
        ContextItemDefinition CreateContextItem(string contextItemType, ObjectType contextItemObjectType);
    }
}
