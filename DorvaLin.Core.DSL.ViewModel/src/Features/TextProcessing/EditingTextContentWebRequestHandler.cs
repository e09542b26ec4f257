/*
 * Handles edits to a text content folder over web requests. A PUT with an HTML or plain-text body
 * replaces the folder's body file, and a POST with multipart form data uploads one resource. For
 * an upload, the request body is first spooled into a temporary file in the folder and parsed with
 * MimeKit. A nested visitor then writes each leaf part to temporary storage, keeping image parts
 * and parts whose leading bytes match a known image signature. Exactly one stored file must
 * result. It is copied, or run through the optional post-processor, into a new GUID-named
 * resource, registered with the folder, and its name is returned as JSON.
 */
using VelreRa.Storage;
using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;
using DorvaLin.Core.Framework.Data.Text.Content;
using DorvaLin.Core.Storage.Files;
using LorleRix.DomainEntity;
using ContentType = VelreRa.Storage.ContentType;
using MimeTypes = VelreRa.Storage.MimeTypes;

namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing
{
    public class EditingTextContentWebRequestHandler : IWebRequestHandler
    {
        /// <summary>
        /// Queues one storage task per leaf MIME part while MimeKit walks the entity tree. Each
        /// task starts when its part is visited, so saving overlaps the walk. SaveAsync must be
        /// called after Accept, so that every task has been queued before they are awaited.
        /// </summary>
        private class MultipartFileMimeVisitor : MimeVisitor
        {
            /// <summary>
            /// Number of leading bytes read for sniffing. Every table entry is this long or
            /// shorter, so SignatureMatches never indexes past the buffer.
            /// </summary>
            private const int FILE_SIGNATURE_LENGTH = 4;
            private const string IMAGE_MEDIA_TYPE = "image";

            /// <summary>
            /// Entries are checked in order, and the first entry whose bytes prefix the content
            /// decides the content type.
            /// </summary>
            private static readonly Tuple<byte[], ContentType>[] FileSignatureToContentType =
            {
                new Tuple<byte[], ContentType>(new byte[] {0xFF, 0xD8},             new ContentType("image/jpeg", null)),
                new Tuple<byte[], ContentType>(new byte[] {0x89, 0x50, 0x4E, 0x47}, new ContentType("image/png", null)),
                new Tuple<byte[], ContentType>(new byte[] {0x47, 0x49, 0x46, 0x38}, new ContentType("image/gif", null)),
                new Tuple<byte[], ContentType>(new byte[] {0x42, 0x4D},             new ContentType("image/bmp", null))
            };

            private readonly IStorageItemRepository _storageItemRepository;
            /// <summary>
            /// Results come back in visit order, one per leaf part. A part that was neither
            /// declared nor sniffed as an image gives null.
            /// </summary>
            private readonly List<Task<UploadedFile>> _tasks = new List<Task<UploadedFile>>();

            public MultipartFileMimeVisitor(IStorageItemRepository storageItemRepository)
            {
                _storageItemRepository = storageItemRepository;
            }

            public async Task<UploadedFile[]> SaveAsync()
            {
                // Awaits every queued store. If any store throws, the exception surfaces here and
                // reaches the catch in UploadResourceAsync.
                return await Task.WhenAll(_tasks);
            }

            protected override void VisitMimePart(MimePart part)
            {
                // Only the media type is compared, so any image subtype counts. The part's
                // declared mime type and charset become the stored content type.
                if (IsImage(part.ContentType.MediaType))
                {
                    _tasks.Add(StoreImageAsync(part, new ContentType(part.ContentType.MimeType, part.ContentType.Charset)));
                }
                else
                {
                    // Parts with another or missing declared type are still kept if their content
                    // sniffs as an image.
                    _tasks.Add(StoreUnknownFileAsync(part));
                }
                base.VisitMimePart(part);
            }

            private async Task<UploadedFile> StoreUnknownFileAsync(MimePart part)
            {
                var fileSignatureBuffer = new byte[FILE_SIGNATURE_LENGTH];
                using (var partStream = part.Content.Open())
                {
                    var bytesRead = await partStream.ReadAsync(fileSignatureBuffer, 0, FILE_SIGNATURE_LENGTH);
                    // The read must return the full length. A part shorter than
                    // FILE_SIGNATURE_LENGTH is rejected even if it could match a two-byte entry.
                    if (bytesRead == FILE_SIGNATURE_LENGTH && TryGetContentTypeForFileSignature(fileSignatureBuffer, out ContentType imageContentType))
                    {
                        // Works on part.Content rather than on partStream, so the bytes already
                        // read here are not taken from the saved content.
                        return await StoreImageAsync(part, imageContentType);
                    }
                    // Null marks a part that was not kept. UploadResourceAsync answers a null
                    // first entry with 500.
                    return null;
                }
            }

            private async Task<UploadedFile> StoreImageAsync(MimePart part, ContentType contentType)
            {
                // Only the leaf name is used for the temporary file, while UploadedFile keeps the
                // name as sent.
                var file = _storageItemRepository.GetTemporaryFile(GetLeafFileName(part.FileName), contentType);
                using (var fileStream = await file.GetWritableStreamAsync())
                {
                    await part.Content.DecodeToAsync(fileStream);
                }
                return new UploadedFile(part.FileName, file);
            }

            private static string GetLeafFileName(string fileName)
            {
                if (fileName == null)
                {
                    return null;
                }
                // Example: for "a/b\\c.png", LastIndexOfAny finds the backslash at index 3, giving
                // "c.png". With no separator the index is -1, so the whole name is kept.
                var leafName = fileName.Substring(fileName.LastIndexOfAny(new[] { '/', '\\' }) + 1);
                // A leaf of "." or ".." becomes empty, so it is not passed on as a path step.
                return leafName == "." || leafName == ".." ? string.Empty : leafName;
            }

            private bool IsImage(string mediaType)
            {
                return IMAGE_MEDIA_TYPE.Equals(mediaType, StringComparison.OrdinalIgnoreCase);
            }

            private bool TryGetContentTypeForFileSignature(byte[] signature, out ContentType contentType)
            {
                foreach (var pair in FileSignatureToContentType)
                {
                    if (SignatureMatches(signature, pair.Item1))
                    {
                        contentType = pair.Item2;
                        return true;
                    }
                }
                contentType = default(ContentType);
                return false;
            }

            /// <summary>
            /// Compares only target.Length bytes, so a two-byte entry matches any four-byte buffer
            /// starting with those two bytes.
            /// </summary>
            private bool SignatureMatches(byte[] source, byte[] target)
            {
                for (var i = 0; i < target.Length; i++)
                {
                    if (target[i] != source[i])
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Pairs the filename from the MIME part with the temporary file its content was written
        /// to.
        /// </summary>
        private class UploadedFile
        {
            public string                 Name { get; }
            public ICrossPlatformFile     File { get; }

            public UploadedFile(string name, ICrossPlatformFile file)
            {
                Name = name;
                File = file;
            }
        }

        /// <summary>
        /// A PUT writes the body to this stem plus the extension mapped from the body's mime type.
        /// </summary>
        private const string BODY_FILENAME = "index";

        private static readonly ILogger Logger = LogManager.Get<EditingTextContentWebRequestHandler>();

        private readonly IStorageItemRepository                 _storageItemRepository;
        private readonly IEditingTextContentFolder              _textContentFolder;
        /// <summary>
        /// Optional. When set, it produces the resource file from the uploaded file instead of a
        /// plain copy.
        /// </summary>
        private readonly TextContentWebRequestHandlerResourcePostProcessor _postProcessor;

        public EditingTextContentWebRequestHandler(IStorageItemRepository storageItemRepository, IEditingTextContentFolder textContentFolder, TextContentWebRequestHandlerResourcePostProcessor postProcessor = null)
        {
            _storageItemRepository = storageItemRepository;
            _textContentFolder = textContentFolder;
            _postProcessor = postProcessor;
        }

        public async Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
        {
            // Method names are compared ordinally and case-sensitively, so a lowercase "put" gets
            // 405.
            if (!request.Method.Equals("PUT") && !request.Method.Equals("POST"))
            {
                return WebResponse.CreateMethodNotAllowed();
            }

            // A PUT with any other body type, or a POST without a valid multipart boundary, falls
            // through to 400.
            if (request.Method.Equals("PUT") && IsTextContent(request.BodyContentType))
            {
                return await SaveBodyAsync(request);
            }

            if (request.Method.Equals("POST") && IsMultipartFormContent(request.BodyContentType))
            {
                return await UploadResourceAsync(request);
            }

            return WebResponse.CreateBadRequest();
        }

        /// <summary>
        /// Adds an existing file as a resource, using the same naming as uploads but without
        /// post-processing.
        /// </summary>
        public async Task<TextContentResource> AddResourceAsync(ICrossPlatformFile file)
        {
            var resource = CreateResource(file.Name, file.ContentType);
            await file.CopyToAsync(resource.File);
            _textContentFolder.AddResource(resource);
            return resource;
        }

        private async Task<IWebResponse> SaveBodyAsync(IWebRequest webRequest)
        {
            // Value is read without a null check because IsTextContent has already ensured a
            // content type is present.
            var extensionFound = MimeTypes.TryGetExtensionForMimeType(webRequest.BodyContentType.Value.MimeType, out string extension);
            if (!extensionFound)
            {
                return WebResponse.CreateBadRequest();
            }

            var bodyFile = _textContentFolder.GetFile(BODY_FILENAME + "." + extension, (ContentType) webRequest.BodyContentType.Value);
            using (var bodyStream = await bodyFile.GetWritableStreamAsync())
            {
                await webRequest.CopyBodyToAsync(bodyStream);
            }
            // The body is registered only after the stream is disposed, so the folder refers to
            // fully written content.
            _textContentFolder.SetBody(new TextContentBody(bodyFile));
            return WebResponse.CreateNoContent();
        }

        private async Task<IWebResponse> UploadResourceAsync(IWebRequest request)
        {
            // The temporary name is a fresh GUID with no content type set. The file holds only the
            // raw multipart body and is deleted in finally.
            var temporaryFile = _textContentFolder.GetFile((string)GUID.Generate(), default(ContentType));

            using (var bodyStream = await temporaryFile.GetWritableStreamAsync())
            {
                await request.CopyBodyToAsync(bodyStream);
            }

            try
            {
                using (var multipartContentStream = await temporaryFile.ReadStreamAsync())
                {
                    var uploadedFiles = await SaveImagesAsync(request.BodyContentType.Value, multipartContentStream);
                    // Exactly one leaf part must be stored. For example, a form with two image
                    // parts yields two entries and gets 500, as does a single part that was not an
                    // image.
                    if (uploadedFiles == null || uploadedFiles.Length != 1 || uploadedFiles[0] == null)
                    {
                        return WebResponse.CreateInternalServerError();
                    }
                    // Uses the content type recorded for the temporary file: the declared type for
                    // image parts, the sniffed type otherwise.
                    var model = CreateResource(uploadedFiles[0].Name, uploadedFiles[0].File.ContentType);
                    if (_postProcessor != null)
                    {
                        await _postProcessor(uploadedFiles[0].File, model.File);
                    }
                    else
                    {
                        await uploadedFiles[0].File.CopyToAsync(model.File);
                    }
                    _textContentFolder.AddResource(model);
                    // The client receives the GUID-based name, not the filename it sent.
                    return CreateLocationResponse(model.File.Name);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to upload resource", e);
                return WebResponse.CreateInternalServerError();
            }
            finally
            {
                // Runs on success, on the early 500 return and after an exception alike.
                await temporaryFile.DeleteAsync();
            }
        }

        private async Task<UploadedFile[]> SaveImagesAsync(WebContentType contentType, Stream multipartStream)
        {
            // The content type is passed separately because the spooled stream holds only the
            // body, without the request headers.
            var mimeEntity = await MimeEntity.LoadAsync(CreateMimeKitContentType(contentType), multipartStream);
            var visitor = new MultipartFileMimeVisitor(_storageItemRepository);
            mimeEntity.Accept(visitor);
            return await visitor.SaveAsync();
        }

        private static IWebResponse CreateLocationResponse(string filename)
        {
            // Produces a body of the form {"location": "<name>"} with a UTF-8 JSON content type.
            var response = new BinaryWebResponseContent(Encoding.UTF8.GetBytes("{\"location\": \"" + filename + "\"}"), new ContentType("application/json", "UTF-8"));
            return WebResponse.CreateSuccess(response, false);
        }

        /// <summary>
        /// The GUID string serves as both the file stem and the resource id. The extension comes
        /// from the mime type, else from the original name. For example, "photo.PNG" with an
        /// unmapped type gives "PNG", and a name without an extension gives an empty one.
        /// </summary>
        private TextContentResource CreateResource(string filename, ContentType contentType)
        {
            var filenamePrefix = GUID.Generate().ToString();
            if (!MimeTypes.TryGetExtensionForMimeType(contentType.MimeType, out string extension))
            {
                extension = Path.GetExtension(filename).TrimStart('.');
            }
            var file = _textContentFolder.GetFile(filenamePrefix + "." + extension, contentType);
            return new TextContentResource(filenamePrefix, file, filename);
        }

        private MimeKit.ContentType CreateMimeKitContentType(WebContentType webContentType)
        {
            var contentType = MimeKit.ContentType.Parse(ParserOptions.Default, webContentType.MimeType);
            // MimeKit needs the boundary from the request header to split the parts, and
            // IsMultipartFormContent has already checked that it is valid.
            contentType.Boundary = webContentType.Boundary;
            // The charset is copied only when the header's charset parsed.
            if (webContentType.CharsetValid)
            {
                contentType.Charset = webContentType.Charset;
            }
            return contentType;
        }

        private bool IsTextContent(WebContentType? contentType)
        {
            // The comparison is exact and case-sensitive, so a mime type written with different
            // casing is not accepted.
            return contentType != null &&
                   contentType.Value.MimeTypeValid &&
                  (contentType.Value.MimeType.Equals("text/html") ||
                   contentType.Value.MimeType.Equals("text/plain"));
        }

        private bool IsMultipartFormContent(WebContentType? contentType)
        {
            if (contentType != null &&
                contentType.Value.MimeTypeValid &&
                contentType.Value.BoundaryValid &&
                contentType.Value.MimeType == "multipart/form-data")
            {
                return true;
            }
            return false;
        }
    }
}
