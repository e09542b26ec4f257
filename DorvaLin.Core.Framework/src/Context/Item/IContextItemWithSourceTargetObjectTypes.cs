/*
 * Declares a context item with a source object type and a target object type.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemWithSourceTargetObjectTypes : IContextItem
    {
        ObjectType SourceObjectType { get; }
        ObjectType TargetObjectType { get; }
    }
}
