/*
 * Enumerates a fixed set of core data objects, copied into its own list at construction so later
 * changes to the source sequence are not seen. Each move completes synchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.Enumeration
{
    public class PresetCoreDataObjectEnumerator : ICoreDataObjectEnumerator
    {
        private readonly IList<ICoreDataObject> _coreDataObjects;

        private bool PositionValid =>
            _coreDataObjects != null && _position >= 0 && _position < _coreDataObjects.Count;

        public ICoreDataObject Current => !PositionValid ? null : _coreDataObjects[_position];

        /// <summary>
        /// Starts at -1 so the first MoveNextAsync lands on index 0.
        /// </summary>
        private int _position = -1;

        public PresetCoreDataObjectEnumerator(IEnumerable<ICoreDataObject> coreDataObjects)
        {
            _coreDataObjects = new List<ICoreDataObject>(coreDataObjects);
        }

        public Task<bool> MoveNextAsync()
        {
            // Keeps growing past the end, so every call after the last item keeps returning false.
            _position++;
            return Task.FromResult(PositionValid);
        }
    }
}
