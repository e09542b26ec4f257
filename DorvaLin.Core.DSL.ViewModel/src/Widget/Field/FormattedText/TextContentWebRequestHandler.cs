/*
 * Serves the files of a text content folder over web requests, and answers only GET. The last
 * segment of the relevant path names the file: a matching body is tried first, then a matching
 * resource, and no match gives not found. When that segment is null or empty, one body is chosen
 * by MIME type instead, preferring HTML, then plain text, then any other valid type in ordinal
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;
using DorvaLin.Core.Framework.Data.Text.Content;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedText
{
    public class TextContentWebRequestHandler : IWebRequestHandler
    {
        private readonly ITextContentFolder _textContentFolder;

        public TextContentWebRequestHandler(ITextContentFolder textContentFolder)
        {
            _textContentFolder = textContentFolder;
        }

        public async Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
        {
            // The comparison is case-sensitive and ordinal, so a method given as "get" falls to
            // the method-not-allowed branch.
            if (request.Method.Equals("GET"))
            {
                return await HandleGetAsync(relevantPath);
            }
            else
            {
                return WebResponse.CreateMethodNotAllowed();
            }
        }

        private async Task<IWebResponse> HandleGetAsync(WebPath relevantPath)
        {
            // A path with no segments gives null here, which GetContentAsync treats like an empty
            // name and answers with the default body.
            IWebResponseContent responseContent = await GetContentAsync(relevantPath.LastOrDefault());
            if (responseContent == null)
            {
                return WebResponse.CreateNotFound();
            }
            return WebResponse.CreateSuccess(responseContent, false);
        }

        private async Task<IWebResponseContent> GetContentAsync(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return await GetDefaultBodyAsync();
            }

            return await GetFileContentAsync(filename);
        }

        private class TextContentBodyPreferenceComparer : IComparer<TextContentBody>
        {
            public static readonly TextContentBodyPreferenceComparer Instance = new TextContentBodyPreferenceComparer();

            public int Compare(TextContentBody left, TextContentBody right)
            {
                // Lowercasing makes "Text/HTML" rank as HTML; a null body or null MIME type
                // becomes an empty string and so ranks with the other types.
                string leftMimeType = left?.File.ContentType.MimeType?.ToLowerInvariant() ?? string.Empty;
                string rightMimeType = right?.File.ContentType.MimeType?.ToLowerInvariant() ?? string.Empty;


                int GetBodyPriority(string mimeType)
                {
                    //  Sort order:
                    //      1) text/html
                    //      2) text/plain
                    //      3) others;
                    //          note that if multiple "other" bodies are provided, the first one (after a useless sorting)
                    //          will be preferred, but we don't care about this - it remains ambiguous and out of our control

                    switch (mimeType)
                    {
                        case "text/html": return 0;
                        case "text/plain": return 1;
                        default: return 2;
                    }
                }

                int leftPriority = GetBodyPriority(leftMimeType);
                int rightPriority = GetBodyPriority(rightMimeType);
                // Two non-text types are ordered by their lowercased MIME strings, e.g.
                // "application/pdf" before "image/png".
                if (leftPriority == 2 && rightPriority == 2)
                {
                    return String.Compare(leftMimeType, rightMimeType, StringComparison.Ordinal);
                }

                // Priorities 0 to 2 give a difference between -2 and 2; e.g. HTML against plain
                // text is 0 - 1 = -1, so HTML sorts first.
                return leftPriority - rightPriority;
            }
        }

        private async Task<IWebResponseContent> GetDefaultBodyAsync()
        {
            TextContentBody preferredBody = _textContentFolder.Bodies
                .Where(item => item.File.ContentType.MimeTypeValid)
                .OrderBy(item => item, TextContentBodyPreferenceComparer.Instance)
                .FirstOrDefault();

            if (preferredBody == null)
            {
                return null;
            }

            return await FileWebResponseContent.CreateAsync(preferredBody.File);
        }

        private async Task<IWebResponseContent> GetFileContentAsync(string filename)
        {
            TextContentBody body;
            // Bodies are searched before resources, so when a body and a resource share a file
            // name the body is served.
            if (TryGetBody(filename, out body))
            {
                return await FileWebResponseContent.CreateAsync(body.File);
            }
            TextContentResource resource;
            if (TryGetResource(filename, out resource))
            {
                return await FileWebResponseContent.CreateAsync(resource.File);
            }

            return null;
        }

        private bool TryGetBody(string path, out TextContentBody body)
        {
            // Names are matched with exact, case-sensitive string equality, and the first match in
            // folder order is taken.
            body = _textContentFolder.Bodies.FirstOrDefault(item => item.File.Name.Equals(path));
            return body != null;
        }

        private bool TryGetResource(string path, out TextContentResource resource)
        {
            resource = _textContentFolder.Resources.FirstOrDefault(item => item.File.Name.Equals(path));
            return resource != null;
        }
    }
}
