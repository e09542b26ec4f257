/*
 * Declares a context item that has a single object type.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IContextItemWithObjectType : IContextItem
    {
        ObjectType ObjectType { get; }
    }
}
