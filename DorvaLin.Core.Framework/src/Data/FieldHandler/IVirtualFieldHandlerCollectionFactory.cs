/*
 * Supplies a sequence of virtual field handlers each time Create is called.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public interface IVirtualFieldHandlerCollectionFactory
    {
        IEnumerable<IVirtualFieldHandler> Create();
    }
}
