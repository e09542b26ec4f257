/*
 * Registry whose data is a list filled once from CreateItems, which subclasses supply.
 * InitializeData is sealed so every subclass shares the same fill step, adding items in
 * enumeration order.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Pluggable.Registry
{
    public abstract class CollectionRegistryBase<TItemType> : RegistryBase<ICollection<TItemType>>
    {
        protected abstract IEnumerable<TItemType> CreateItems();

        // Make available for inherited classes - a bit artificial
        protected internal IEnumerable<TItemType> Items => Data;

        protected override ICollection<TItemType> CreateData()
        {
            return new List<TItemType>();
        }

        protected sealed override void InitializeData()
        {
            foreach (var item in CreateItems())
            {
                // Writes go through Data, which during initialization returns the list under
                // construction.
                Data.Add(item);
            }
        }
    }
}
