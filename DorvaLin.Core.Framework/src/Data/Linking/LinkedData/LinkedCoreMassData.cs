/*
 * Countable sequence of linked data objects. The constructor copies the input into an array, so
 * Count and enumeration reflect that snapshot and later changes to the source sequence are not
 * seen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Data.Linking.LinkedData
{
    internal class LinkedCoreMassData : ILinkedCoreMassData
    {
        private readonly ILinkedCoreDataObject[] _linkedCoreDataObjects;

        public int Count => _linkedCoreDataObjects.Length;

        public LinkedCoreMassData(IEnumerable<ILinkedCoreDataObject> linkedCoreDataObjects)
        {
            _linkedCoreDataObjects = linkedCoreDataObjects.ToArray();
        }

        public IEnumerator<ILinkedCoreDataObject> GetEnumerator()
        {
            return _linkedCoreDataObjects.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
