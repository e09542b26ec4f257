/*
 * Declares an item that depends on one field of another context item, given by name.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItemWithFieldDependency : IContextItem
    {
        string DependentContextItemName { get; }
        FieldName DependentFieldName { get; }
    }
}
