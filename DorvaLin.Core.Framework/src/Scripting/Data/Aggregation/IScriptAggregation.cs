/*
 * A script aggregation that creates a mass data context item for its items.
 */
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.Framework.Scripting.Data.Aggregation
{
    public interface IScriptAggregation
    {

        IMassDataContextItem CreateItemsContextItem();

    }
}
