/*
 * Wraps a cross-platform document so that pages are loaded on demand and then kept, which lets
 * signatures added to a page survive later lookups of the same index. The page count is fetched
 * from the document once and reused by every caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing
{
    internal sealed class SignableDocument
    {
        private readonly ICrossDocument _document;

        private readonly Dictionary<int, SignableDocumentPage> _pages;
        private readonly AsyncLazy<int> _pageCountLazy;

        public IEnumerable<SignableDocumentPage> SignedPages
        {
            // Only pages already loaded through GetPageAsync can appear here, because that is the
            // only place pages enter the dictionary; pages without signatures are dropped and the
            // rest are sorted by index.
            get { return _pages.Select(pagePair => pagePair.Value).Where(page => page.ContainsSignatures).OrderBy(page => page.PageIndex); }
        }


        public SignableDocument(ICrossDocument document)
        {
            _document = document;
            _pages = new Dictionary<int, SignableDocumentPage>();
            _pageCountLazy = new AsyncLazy<int>(async () => await _document.GetPageCountAsync().ConfigureAwait(false));
        }


        public async Task<int> GetPageCountAsync()
        {
            return await _pageCountLazy.Value;
        }


        public async Task<SignableDocumentPage> GetPageAsync(int pageIndex)
        {
            // The first request for an index loads and stores the page, and later requests return
            // that same instance, so signatures on it are kept.
            if (!_pages.TryGetValue(pageIndex, out var page))
            {
                page = new SignableDocumentPage(await _document.GetPageAsync(pageIndex).ConfigureAwait(false));
                _pages[pageIndex] = page;
            }

            return page;
        }
    }
}
