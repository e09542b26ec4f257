/*
 * Wraps a parameterless async loader in an enumerator that calls it lazily, on the first
 * MoveNextAsync, and buffers the whole result in a list. Later moves only step through that list.
 * If the loader returns null or throws, the result becomes an empty sequence (the exception is
 * logged), so enumeration simply ends instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;

namespace DorvaLin.Core.Framework.Data.Enumeration
{
    public class LoaderCoreDataObjectEnumerator : ICoreDataObjectEnumerator
    {
        public delegate Task<IEnumerable<ICoreDataObject>> LoaderEnumearatorDelegate();
        
        protected static readonly ILogger Logger = LogManager.Get<LoaderCoreDataObjectEnumerator>();

        private readonly LoaderEnumearatorDelegate _loader;
        /// <summary>
        /// Null means the loader has not run yet; once loaded it is never null again, so the loader
        /// runs at most once even when it returned nothing.
        /// </summary>
        private List<ICoreDataObject> _coreDataObjects;

        private bool PositionValid =>
            _coreDataObjects != null && _position >= 0 && _position < _coreDataObjects.Count;

        public ICoreDataObject Current => !PositionValid ? null : _coreDataObjects[_position];

        /// <summary>
        /// Starts at -1 so the first MoveNextAsync lands on index 0.
        /// </summary>
        private int _position = -1;

        public LoaderCoreDataObjectEnumerator(LoaderEnumearatorDelegate loader)
        {
            _loader = loader;
        }

        public async Task<bool> MoveNextAsync()
        {
            if (_coreDataObjects == null)
            {
                var coreDataObjectsTask = LoadAsync();
                _coreDataObjects = new List<ICoreDataObject>(await coreDataObjectsTask);
            }
            
            // Keeps growing past the end on repeated calls, so PositionValid and the return value
            // stay false once the items are exhausted.
            _position++;
            return PositionValid;
        }
        
        private async Task<IEnumerable<ICoreDataObject>> LoadAsync()
        {
            try
            {
                return await _loader() ?? Enumerable.Empty<ICoreDataObject>();
            }
            catch (Exception e)
            {
                Logger.Error("Failed loading enumerator data.", e);
                return Enumerable.Empty<ICoreDataObject>();
            }
        }
    }
}
