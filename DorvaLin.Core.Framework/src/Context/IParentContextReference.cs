/*
 * Passed to context items when they attach to, detach from or load within a context. It returns
 * the import source for an item and creates query processors for a query and an object type.
 */
using LorleRix.DomainEntity.Query;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Context.Processor;

namespace DorvaLin.Core.Framework.Context
{
    internal interface IParentContextReference
    {
        IContextItem GetImportSource(IContextItem contextItem);
        IQueryProcessor CreateQueryProcessor(Query query, IObjectTypeDefinition objectTypeDefinition);
    }
}
