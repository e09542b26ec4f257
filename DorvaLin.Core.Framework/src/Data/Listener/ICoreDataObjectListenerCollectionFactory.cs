/*
 * Builds the read-only set of listeners for an object type name, given whether the object is being
 * edited.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Listener
{
    public interface ICoreDataObjectListenerCollectionFactory
    {
        IReadOnlyCollection<ICoreDataObjectListener> Create(ObjectTypeName objectTypeName, bool editingObject);
    }
}
