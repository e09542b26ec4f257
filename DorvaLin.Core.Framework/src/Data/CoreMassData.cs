/*
 * Holds a read-only list of core data objects. A null input gives an empty list, and the public
 * constructor copies the input sequence into a new list that later changes to the source do not
 * affect.
 */
using System.Linq;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Data
{
    public class CoreMassData : ICoreMassData
    {
        public IReadOnlyList<ICoreDataObject> Objects { get; }

        public CoreMassData() : this(new ICoreDataObject[] { })
        {
        }

        public CoreMassData(IEnumerable<ICoreDataObject> coreDataObjects)
            : this(new List<ICoreDataObject>(coreDataObjects ?? Enumerable.Empty<ICoreDataObject>()))
        {
        }

        private CoreMassData(IReadOnlyList<ICoreDataObject> coreDataObjects)
        {
            Objects = coreDataObjects;
        }
    }
}
