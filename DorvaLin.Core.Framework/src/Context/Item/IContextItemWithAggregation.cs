/*
 * Declares a change-detecting item with an object type and a source mass data item that supports
 * aggregation.
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemWithAggregation : IContextItemWithChangeDetection
    {
        ObjectType ObjectType { get; }
        IMassDataContextItemWithAggregation SourceContextItem { get; }
    }
}
