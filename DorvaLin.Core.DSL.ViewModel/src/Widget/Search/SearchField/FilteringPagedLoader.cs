using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField
{
    /// <summary>
    /// Loads items page by page (pages counted from 1) and keeps only those the filter accepts. A
    /// page whose items are all filtered away is followed by the next one, so each call returns
    /// items as long as there are any; a page shorter than the page size is the last one.
    /// </summary>
    public class FilteringPagedLoader<T>
    {
        private readonly int _pageSize;

        private readonly Func<int, int, CancellationToken, Task<IReadOnlyCollection<T>>> _loadPageAsync;

        private readonly Func<T, bool> _filter;

        private int _nextPage = 1;

        private bool _isExhausted;

        public FilteringPagedLoader(int pageSize, Func<int, int, CancellationToken, Task<IReadOnlyCollection<T>>> loadPageAsync, Func<T, bool> filter)
        {
            _pageSize = pageSize;
            _loadPageAsync = loadPageAsync;
            _filter = filter;
        }

        public async Task<IReadOnlyCollection<T>> LoadNextAsync(CancellationToken cancellationToken)
        {
            while (!_isExhausted)
            {
                var page = await _loadPageAsync(_nextPage, _pageSize, cancellationToken) ?? Array.Empty<T>();
                cancellationToken.ThrowIfCancellationRequested();

                _nextPage++;
                if (page.Count < _pageSize)
                {
                    _isExhausted = true;
                }

                var items = page.Where(_filter).ToList();
                if (items.Count > 0)
                {
                    return items;
                }
            }

            return Array.Empty<T>();
        }
    }
}
