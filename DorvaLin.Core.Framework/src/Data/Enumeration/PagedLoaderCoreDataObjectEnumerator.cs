/*
 * Enumerates core data objects through a paged loader, appending each page to one growing list and
 * fetching the next page only when the position steps past what is already loaded. Paging stops
 * for good once a page brings back fewer items than the page size, or the loader throws, in which
 * case the error is logged. With the default size of 50 and 120 items in total, pages 1 and 2 each
 * add 50, page 3 adds 20 and ends paging, and the 121st MoveNextAsync returns false without
 * calling the loader.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Logging;

namespace DorvaLin.Core.Framework.Data.Enumeration
{
    public class PagedLoaderCoreDataObjectEnumerator : ICoreDataObjectEnumerator
    {
        public delegate Task<IEnumerable<ICoreDataObject>> PagedLoaderEnumeratorDelegate(int pageIndex, int pageSize);
        
        protected static readonly ILogger Logger = LogManager.Get<PagedLoaderCoreDataObjectEnumerator>();

        private const int DEFAULT_PAGE_SIZE = 50;
        
        private readonly PagedLoaderEnumeratorDelegate _loader;
        /// <summary>
        /// Null means DEFAULT_PAGE_SIZE is used for every request.
        /// </summary>
        private readonly int? _pageSize;
        private int _pageIndex;

        private bool PositionValid =>
            _coreDataObjects != null && _position >= 0 && _position < _coreDataObjects.Count;

        public ICoreDataObject Current => !PositionValid ? null : _coreDataObjects[_position];

        private readonly List<ICoreDataObject> _coreDataObjects = new List<ICoreDataObject>();

        private int _position = -1;
        private bool _loadNextPage = true;

        public PagedLoaderCoreDataObjectEnumerator(PagedLoaderEnumeratorDelegate loader, int? pageSize = null)
        {
            _loader = loader;
            _pageSize = pageSize;
        }

        public async Task<bool> MoveNextAsync()
        {
            _position++;
            
            // At most one page is fetched per move, so an empty page ends the enumeration at this
            // call.
            if (!PositionValid && _loadNextPage)
            {
                await LoadNextPageAsync();
            }

            return PositionValid;
        }

        private async Task LoadNextPageAsync()
        {
            try
            {
                // Incremented before the call, so the first page requested has index 1, not 0.
                _pageIndex++;
                var pageSize = _pageSize.GetValueOrDefault(DEFAULT_PAGE_SIZE);
                
                var coreDataObjects = await _loader(_pageIndex, pageSize);

                // Counting the growth of the list, rather than the returned sequence, makes a null
                // page count as zero items loaded.
                var initialCount = _coreDataObjects.Count;
                if (coreDataObjects != null)
                {
                    _coreDataObjects.AddRange(coreDataObjects);
                }

                var loadedCount = _coreDataObjects.Count - initialCount;
                // A full page is taken to mean more may follow; any shorter page, including an
                // empty or null one, is the last.
                _loadNextPage = loadedCount == pageSize;
            }
            catch (Exception ex)
            {
                Logger.Error("Failed loading enumerator page data.", ex);
                _loadNextPage = false;
            }
        }
    }
}
