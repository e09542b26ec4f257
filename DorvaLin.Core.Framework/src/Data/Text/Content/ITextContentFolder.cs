/*
 * Read view of a text content folder: files by name and content type, bodies with a lookup by MIME
 * type, resources, and asynchronous disposal.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
    public interface ITextContentFolder
    {
        /// <summary>
        /// When no content type is passed, the default ContentType value is used.
        /// </summary>
        ICrossPlatformFile GetFile(string filename, ContentType contentType = default(ContentType));

        IReadOnlyList<TextContentBody> Bodies { get; }
        bool TryGetBodyWithMimeType(string mimeType, out TextContentBody body);

        IReadOnlyList<TextContentResource> Resources { get; }

        Task DisposeAsync();
    }
}
