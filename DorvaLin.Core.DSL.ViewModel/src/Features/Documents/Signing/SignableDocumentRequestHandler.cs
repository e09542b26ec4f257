/*
 * Serves a signable document's pages through the local web host, accepting only GET. The path
 * below the handler chooses the result: "<page>" returns the page image file, and
 * "<page>/signatures/<id>" returns that signature's bytes as PNG. The page index is checked
 * against the document's page count before the page is loaded, and an unknown signature id gives
 * not-found.
 */
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;

namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing
{
    internal class SignableDocumentRequestHandler : IWebRequestHandler
    {
        private readonly SignableDocument _document;


        public SignableDocumentRequestHandler(SignableDocument document)
        {
            _document = document;
        }


        public async Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
        {
            // The comparison is exact, so a lower-case "get" is also refused.
            if (!request.Method.Equals("GET"))
            {
                return WebResponse.CreateMethodNotAllowed();
            }

            var splittedPath = relevantPath.ToArray();
            // An empty path or a first segment that does not parse as an integer, such as "abc",
            // is a bad request.
            if (splittedPath.Length == 0 || string.IsNullOrEmpty(splittedPath[0]) || !int.TryParse(splittedPath[0], out var pageIndex))
            {
                return WebResponse.CreateBadRequest();
            }

            // An index outside 0 to count minus one is not-found rather than a bad request; with 3
            // pages, "3" stops here while "2" goes on.
            if (pageIndex < 0 || pageIndex >= await _document.GetPageCountAsync().ConfigureAwait(false))
            {
                return WebResponse.CreateNotFound();
            }

            // Loading here also caches the page in the document, even if the rest of the path
            // later proves to be a bad request.
            var page = await _document.GetPageAsync(pageIndex).ConfigureAwait(false);
            if (splittedPath.Length == 1)
            {
                var fileWebResponseContent = await FileWebResponseContent.CreateAsync(page.ImageFile).ConfigureAwait(false);
                return WebResponse.CreateSuccess(fileWebResponseContent);
            }
            else if (splittedPath.Length == 3 && splittedPath[1] == "signatures" && !string.IsNullOrEmpty(splittedPath[2]))
            {
                if (!page.TryGetSignature(splittedPath[2], out var signature))
                {
                    return WebResponse.CreateNotFound();
                }

                return WebResponse.CreateSuccess(new BinaryWebResponseContent(signature.ImageBytes, new ContentType("image/png")));
            }

            // Any other shape, such as two segments or a second segment other than "signatures",
            // ends here.
            return WebResponse.CreateBadRequest();
        }
    }
}
