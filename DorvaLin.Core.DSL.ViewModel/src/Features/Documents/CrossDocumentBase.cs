/*
 * Provides the shared page access for documents whose pages are shown as JPEG images, while
 * subclasses supply the page count and the rendering itself. GetPageAsync checks the index against
 * the count. It renders a page into the render folder only when that page's image file is missing,
 * so later requests for the same page reuse the earlier image. Failures in either step surface as
 * CrossDocumentLoadException.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents {
    public abstract class CrossDocumentBase : ICrossDocument {
        /// <summary>
        /// Width passed to every RenderPageAsync call; changing it does not touch images already
        /// present in the render folder, because existing files are reused.
        /// </summary>
        private const int RENDER_WIDTH = 1500; 

        private readonly ICrossPlatformFolder _renderTargetFolder;

        public ICrossPlatformFile File { get; }
        public abstract CrossDocumentFormat Format { get; }

        protected abstract Task<int> ReadPageCountAsync();
        protected abstract Task RenderPageAsync(int pageIndex, int renderWidth, ICrossPlatformFile targetImageFile);

        protected CrossDocumentBase(ICrossPlatformFile documentFile, ICrossPlatformFolder renderTargetFolder) {
            _renderTargetFolder = renderTargetFolder;

            File = documentFile;  
        }

        public async Task<int> GetPageCountAsync() {
            try {
                return await ReadPageCountAsync();
            } catch (Exception ex) {
                throw new CrossDocumentLoadException($"Failed getting page count.", ex);
            }
        }

        public async Task<ICrossDocumentPage> GetPageAsync(int pageIndex) {
            if (pageIndex < 0) {
                throw new CrossDocumentLoadException($"Invalid page index specified: {pageIndex}");
            }
            
            // The count is read again on every call. For a 3-page document, index 3 fails here and
            // indexes 0 to 2 pass.
            var totalPages =  await GetPageCountAsync();

            if (pageIndex >= totalPages) {
                throw new CrossDocumentLoadException($"Page {pageIndex} not found, document has {totalPages} pages.");
            }

            try {
                await _renderTargetFolder.EnsureExistsAsync();

                var imageFile = _renderTargetFolder.GetFile($"{pageIndex}.jpg", new ContentType("image/jpeg"));

                if (! await imageFile.ExistsAsync()) {
                    await RenderPageAsync(pageIndex, RENDER_WIDTH, imageFile);
                }
            
                return new CrossDocumentPage(imageFile, pageIndex);
            } catch (Exception ex) {
                throw new CrossDocumentLoadException($"Failed getting page {pageIndex}.", ex);
            }        
        }
    }
}
