/*
 * Declares mass data with an object type and a settable query.
 */
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IMassDataContextItemWithQuery : IMassDataContextItemWithObjectType
    {
        Query Query { get; set; }
    }
}
