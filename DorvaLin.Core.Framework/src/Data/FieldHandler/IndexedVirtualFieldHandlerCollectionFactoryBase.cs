using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// Provides boilerplate code for implementing an indexed virtual field handler collection factory
    /// where the indexing is of the fields taken from an indexed field name. A single virtual field
    /// handler is created for each unique field index as defined by the indexed field name.
    /// </summary>
    public abstract class IndexedVirtualFieldHandlerCollectionFactoryBase : IVirtualFieldHandlerCollectionFactory
    {
        /// <summary>
        /// The indexed field name that defines the (possibly sparse) field indices that
        /// field handlers will be provisioned for.
        /// </summary>
        protected abstract IndexedFieldName IndexedFieldName { get; }

        protected abstract IVirtualFieldHandler CreateFieldHandler(int fieldIndex);

        /// <inheritdoc />
        public IEnumerable<IVirtualFieldHandler> Create()
        {
            // Lazy: each enumeration creates new handlers, one for each index in IndexedFieldName,
            // in its order.
            return IndexedFieldName.FieldIndices.Select(CreateFieldHandler);
        }
    }
}
