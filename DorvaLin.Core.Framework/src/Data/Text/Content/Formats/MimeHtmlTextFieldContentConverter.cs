/*
 * Moves rich text between a folder-based text field content and a MIME message. On import,
 * MimeMessageVisitor walks a parsed message and saves the first text/plain part and the first
 * text/html part as body files. It rewrites each img src of the form cid:... to the name of a
 * resource file it saves from the matching part. The visit methods only queue file writes in a
 * shared task list, so SaveAsync must be awaited after the walk. On export, the bodies go into a
 * multipart/alternative, the HTML is rewritten so image names become cid: references, and only the
 * resources referenced that way are attached inline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Storage;
using MimeKit;
using MimeKit.Text;
using ContentType = VelreRa.Storage.ContentType;
using MimeTypes = VelreRa.Storage.MimeTypes;

namespace DorvaLin.Core.Framework.Data.Text.Content.Formats
{
    /// <summary>
    /// Converts a <see cref="TextFieldContent"/> to a MIME message and a MIME message to a
    /// <see cref="TextFieldContent"/>.
    /// </summary>
    internal static class MimeHtmlTextFieldContentConverter
    {
        /// <summary>
        /// File name of the HTML body in the content folder on import.
        /// </summary>
        private const string HTMLBODY_FILENAME = "index.html";

        /// <summary>
        /// Temporary file that holds the transfer-decoded HTML until it has been rewritten into the
        /// body file; it is deleted afterwards.
        /// </summary>
        private const string HTMLBODY_DECODED_FILENAME = "index_decoded.html";

        /// <summary>
        /// Export writes the HTML with cid: sources to this separate file, so the stored HTML body
        /// is not modified.
        /// </summary>
        private const string HTMLBODY_CIDS_FILENAME = "index_with_ids.html";

        private const string PLAINBODY_FILENAME = "index.txt";

        /// <summary>
        /// Prefix of image src values that point to a MIME part by Content-ID, e.g. "cid:img1"
        /// refers to the part whose ContentId is "img1".
        /// </summary>
        private const string PART_CONTENTID_PREFIX = "cid:";

        /// <summary>
        /// Fills _content while walking a message. The visit callbacks are synchronous and only
        /// queue file writes in _tasks, so callers must await SaveAsync after Accept returns.
        /// </summary>
        private class MimeMessageVisitor : MimeVisitor
        {
            private readonly TextFieldContent _content;

            /// <summary>
            /// Lookup table that resolves cid: image sources to parts, keyed by Content-ID.
            /// </summary>
            private readonly IDictionary<string, MimePart> _parts;
            /// <summary>
            /// Ensures an image referenced several times is saved only once, and that every src
            /// pointing to it gets the same file name.
            /// </summary>
            private readonly IDictionary<string, string> _contentIdsToFilenames = new Dictionary<string, string>();
            /// <summary>
            /// Pending writes, always touched under a lock, because the HTML task adds resource
            /// writes while SaveAsync may be taking a snapshot.
            /// </summary>
            private readonly List<Task> _tasks = new List<Task>();

            /// <summary>
            /// Set when the multipart/alternative holds a text/plain sibling. Ordinary HTML tags
            /// then do not mark the content non-empty, which leaves that decision to the plain
            /// part's length; images still mark it.
            /// </summary>
            private bool _containsPlainBodyPart;
            private TextContentBody _plainBody;
            private TextContentBody _htmlBody;
            private Stream _htmlBodyStream;
            /// <summary>
            /// Numeric suffix for resource-N file names, starting at 0 for each visitor.
            /// </summary>
            private int _resourceCounter;

            public MimeMessageVisitor(TextFieldContent content, MimeMessage message)
            {
                _content = content;
                // Only parts that carry a Content-ID can be the target of a cid: reference.
                _parts = message.BodyParts.OfType<MimePart>().Where(part => !string.IsNullOrEmpty(part.ContentId))
                    .ToDictionarySafe(part => part.ContentId);
            }

            /// <summary>
            /// Repeats until no new tasks appear, because awaiting a snapshot can let the HTML task
            /// queue resource writes. Example: the snapshot holds 2 tasks and the HTML task adds 1,
            /// so the count is 3, not 2, and the loop awaits all 3; then 3 == 3 and it returns.
            /// This works because tasks are only appended.
            /// </summary>
            public async Task SaveAsync()
            {
                while (true)
                {
                    Task[] pending;
                    lock (_tasks)
                    {
                        pending = _tasks.ToArray();
                    }

                    await Task.WhenAll(pending);

                    lock (_tasks)
                    {
                        if (_tasks.Count == pending.Length)
                        {
                            return;
                        }
                    }
                }
            }

            protected override void VisitMultipartAlternative(MultipartAlternative alternative)
            {
                // The flag is set before the children are visited, so it is already known when the
                // HTML child's task runs its tag callback.
                _containsPlainBodyPart =
                    alternative.Any(entity => "text/plain".Equals(entity.ContentType.MimeType, StringComparison.OrdinalIgnoreCase));
                foreach (var part in alternative)
                {
                    part.Accept(this);
                }
            }

            protected override void VisitTextPart(TextPart part)
            {
                var mimeType = part.ContentType?.MimeType;
                if (string.IsNullOrEmpty(mimeType))
                {
                    return;
                }

                // Only the first text/plain part becomes the body; later ones are skipped because
                // _plainBody is then non-null.
                if (mimeType.Equals("text/plain", StringComparison.OrdinalIgnoreCase) && _plainBody == null)
                {
                    _plainBody = CreateBody(PLAINBODY_FILENAME, new ContentType("text/plain", part.ContentType.Charset));
                    // An empty plain part still creates a body file, but it does not mark the
                    // content as non-empty.
                    if (part.Content != null && part.Content.Stream.Length > 0)
                    {
                        _content.MarkNonEmptyContent();
                    }

                    lock (_tasks)
                    {
                        _tasks.Add(WritePartAsync(part, _plainBody.File));
                    }
                }
                else if (mimeType.Equals("text/html", StringComparison.OrdinalIgnoreCase) && _htmlBody == null)
                {
                    // The part's charset is kept on the body file; VisitHtmlBodyAsync later reads
                    // it back as the HTML input and output encoding.
                    _htmlBody = CreateBody(HTMLBODY_FILENAME, new ContentType("text/html", part.ContentType.Charset));
                    lock (_tasks)
                    {
                        _tasks.Add(VisitHtmlBodyAsync(part));
                    }
                }
            }

            /// <summary>
            /// Decodes the transfer encoding into a temporary file first, then passes it through
            /// HtmlToHtml with HtmlTagCallback to rewrite image sources. A null or empty part
            /// leaves the body file created but empty.
            /// </summary>
            private async Task VisitHtmlBodyAsync(TextPart part)
            {
                using (_htmlBodyStream = await _htmlBody.File.GetWritableStreamAsync())
                {
                    if (part.Content != null && part.Content.Stream.Length > 0)
                    {
                        var decodedFile = _content.Folder.GetFile(HTMLBODY_DECODED_FILENAME, default(ContentType));
                        using (var decodedStream = await decodedFile.GetWritableStreamAsync())
                        {
                            await part.Content.DecodeToAsync(decodedStream, CancellationToken.None);
                        }

                        using (var stream = await decodedFile.ReadStreamAsync())
                        {
                            var htmlEncoding = _htmlBody.File.ContentType.GetEncoding();
                            // Using the same encoding for input and output keeps the written bytes
                            // in the charset recorded on the body file.
                            new HtmlToHtml
                            {
                                HtmlTagCallback = HtmlTagCallback,
                                InputEncoding = htmlEncoding,
                                OutputEncoding = htmlEncoding
                            }.Convert(stream, _htmlBodyStream);
                        }

                        // Deleted only after the reading stream has been disposed.
                        await decodedFile.DeleteAsync();
                    }
                }
            }

            /// <summary>
            /// Runs for each tag. When the content is still empty and no plain alternative exists,
            /// any tag other than the html, head, body, meta and title skeleton counts as content:
            /// a lone &lt;p&gt; marks it, while &lt;html&gt;&lt;head&gt;&lt;title&gt; alone does
            /// not. An opening img tag always marks it.
            /// </summary>
            private void HtmlTagCallback(HtmlTagContext context, HtmlWriter htmlWriter)
            {
                if (_content.Empty && !_containsPlainBodyPart
                    && context.TagId != HtmlTagId.Body
                    && context.TagId != HtmlTagId.Html
                    && context.TagId != HtmlTagId.Head
                    && context.TagId != HtmlTagId.Meta
                    && context.TagId != HtmlTagId.Title)
                {
                    _content.MarkNonEmptyContent();
                }

                if (context.TagId == HtmlTagId.Image && !context.IsEndTag)
                {
                    _content.MarkNonEmptyContent();
                    // Passing false writes the tag without its attributes, so the loop below can
                    // write them one by one.
                    context.WriteTag(htmlWriter, false);

                    foreach (var attribute in context.Attributes)
                    {
                        MimePart part;
                        // Only a src that resolves through cid: to a known part is replaced with
                        // the local file name. Every other attribute, including a src that does
                        // not resolve, is copied as it is.
                        if (attribute.Id == HtmlAttributeId.Src && TryGetImagePart(attribute.Value, out part))
                        {
                            var filename = SaveResourcePart(part);
                            htmlWriter.WriteAttributeName(attribute.Name);
                            htmlWriter.WriteAttributeValue(filename);
                        }
                        else
                        {
                            htmlWriter.WriteAttribute(attribute);
                        }
                    }
                }
                else
                {
                    // Passing true copies the tag together with its attributes unchanged.
                    context.WriteTag(htmlWriter, true);
                }
            }

            private bool TryGetImagePart(string imageSrc, out MimePart imagePart)
            {
                imagePart = null;
                // The prefix is matched without regard to case, but the remainder must equal the
                // Content-ID key, e.g. "CID:img1" looks up "img1".
                return !string.IsNullOrEmpty(imageSrc) && imageSrc.StartsWith(PART_CONTENTID_PREFIX, StringComparison.OrdinalIgnoreCase)
                       && _parts.TryGetValue(imageSrc.Substring(PART_CONTENTID_PREFIX.Length), out imagePart);
            }

            private string SaveResourcePart(MimePart resourcePart)
            {
                var contentId = resourcePart.ContentId;
                string filename;
                if (_contentIdsToFilenames.TryGetValue(contentId, out filename))
                {
                    return filename;
                }

                // The name is the counter plus an extension taken from the part's own file name,
                // or else from its MIME type. Example: counter 0 with FileName "photo.PNG" gives
                // "resource-0.PNG". When neither source yields an extension, the name has none.
                filename = $"resource-{_resourceCounter++}";
                var fileExt = Path.GetExtension(resourcePart.FileName)?.TrimStart('.');
                if (!string.IsNullOrEmpty(fileExt) || MimeTypes.TryGetExtensionForMimeType(resourcePart.ContentType.MimeType, out fileExt))
                {
                    filename += "." + fileExt;
                }

                // The part's Content-ID becomes the resource ID, and its original file name is
                // kept so export can restore it.
                var resource = CreateResource(contentId, filename, resourcePart.FileName,
                    new ContentType(resourcePart.ContentType.MimeType, resourcePart.ContentType.Charset)
                );
                lock (_tasks)
                {
                    _tasks.Add(WritePartAsync(resourcePart, resource.File));
                }

                // Recorded so that later references to the same Content-ID return this name
                // without saving the part again.
                _contentIdsToFilenames[contentId] = filename;
                return filename;
            }

            /// <summary>
            /// Registers the body with the content immediately; its bytes are written later by a
            /// queued task.
            /// </summary>
            private TextContentBody CreateBody(string filename, ContentType contentType)
            {
                var body = new TextContentBody(_content.Folder.GetFile(filename, contentType));
                _content.AddBody(body);
                return body;
            }

            private TextContentResource CreateResource(string id, string filename, string originalFileName, ContentType contentType)
            {
                var file = _content.Folder.GetFile(filename, contentType);
                var resource = new TextContentResource(id, file, originalFileName);
                _content.AddResource(resource);
                return resource;
            }

            /// <summary>
            /// A part without content still gets a file, written as an empty string, so every
            /// registered body or resource has a backing file.
            /// </summary>
            private async Task WritePartAsync(MimePart part, ICrossPlatformFile outputFile)
            {
                if (part.Content == null)
                {
                    await outputFile.WriteStringAsync(string.Empty);
                }
                else
                {
                    using (var stream = await outputFile.GetWritableStreamAsync())
                    {
                        await part.Content.DecodeToAsync(stream, CancellationToken.None);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the contents of the specified <paramref name="messageStream"/> to a new
        /// <see cref="TextFieldContent"/>.
        /// </summary>
        /// <param name="content">Text field content.</param>
        /// <param name="messageStream">Message.</param>
        public static async Task SetMessageToContentAsync(
            TextFieldContent content, Stream messageStream
        )
        {
            // Parses the whole stream into a message tree before any visiting starts.
            var message = await MimeMessage.LoadAsync(messageStream);
            await SetMessageToContentAsync(content, message);
        }

        private static async Task SetMessageToContentAsync(TextFieldContent content, MimeMessage message)
        {
            var visitor = new MimeMessageVisitor(content, message);
            // Accept returns once the tree has been walked, but the writes it started are finished
            // only when SaveAsync completes.
            message.Accept(visitor);
            await visitor.SaveAsync();
        }

        /// <summary>
        /// Convert the plain and HTML bodies of the specified <paramref name="content"/> to a MIME
        /// message and write this message to the specified <paramref name="outputStream"/>.
        /// </summary>
        /// <param name="content">Text field content.</param>
        /// <param name="outputStream">Target output stream.</param>
        public static async Task ConvertContentToMessageAsync(ITextFieldContent content, Stream outputStream)
        {
            var mimeMessage = await CreateMessageAsync(content);
            try
            {
                // Writes the message with CRLF line endings.
                await mimeMessage.WriteToAsync(new FormatOptions { NewLineFormat = NewLineFormat.Dos }, outputStream);
            }
            finally
            {
                // The streams opened from the folder files when the parts were built are disposed
                // here, even if writing throws.
                foreach (var part in mimeMessage.BodyParts.OfType<MimePart>())
                {
                    part.Content?.Stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds multipart/mixed: first a multipart/alternative holding the plain body and then
        /// the HTML body, each only if present, followed by the resources the HTML references.
        /// </summary>
        private static async Task<MimeMessage> CreateMessageAsync(ITextFieldContent content)
        {
            var alternative = new MultipartAlternative();

            TextContentBody textBody;
            if (content.Folder.TryGetBodyWithMimeType("text/plain", out textBody))
            {
                await AddBodyPartAsync(alternative, textBody.File, "plain");
            }

            ICrossPlatformFile htmlBodyFile = null;
            var referencedResourceContentIds = new HashSet<string>();
            TextContentBody htmlBody;
            if (content.Folder.TryGetBodyWithMimeType("text/html", out htmlBody))
            {
                // The rewritten copy goes to a separate file and becomes the HTML part; the stored
                // body is left unchanged.
                htmlBodyFile = content.Folder.GetFile(HTMLBODY_CIDS_FILENAME, htmlBody.File.ContentType);
                await CreateHtmlWithResourceIds(htmlBody, content.Folder.Resources, htmlBodyFile, referencedResourceContentIds);

                await AddBodyPartAsync(alternative, htmlBodyFile, "html");
            }

            var multipart = new Multipart("mixed") { alternative };
            foreach (var resource in content.Folder.Resources)
            {
                // A resource that no img src references is left out of the message.
                if (!referencedResourceContentIds.Contains(resource.Id))
                {
                    continue;
                }

                await AddResourceAsync(multipart, resource);
            }

            return new MimeMessage { Body = multipart };
        }

        private static async Task AddBodyPartAsync(MultipartAlternative alternative, ICrossPlatformFile bodyFile, string partSubtype)
        {
            var bodyPartContent = await bodyFile.ReadStreamAsync();

            var bodyPart = new TextPart(partSubtype)
            {
                Content = new MimeContent(bodyPartContent)
            };
            // Keeps the charset of the stored file and sends the text as quoted-printable.
            bodyPart.ContentType.Charset = bodyFile.ContentType.Charset;
            bodyPart.ContentTransferEncoding = ContentEncoding.QuotedPrintable;

            alternative.Add(bodyPart);
        }

        private static async Task AddResourceAsync(Multipart multipart, TextContentResource resource)
        {
            var resourceContent = await resource.File.ReadStreamAsync();

            // Prefers the file name recorded on import and falls back to the stored name, such as
            // resource-0.png.
            var filename = !string.IsNullOrEmpty(resource.OriginalFilename) 
                ? resource.OriginalFilename : resource.File.Name;

            // The inline disposition, base64 encoding and a Content-ID equal to the resource ID
            // let the HTML's cid: sources resolve to this part.
            var resourcePart = new MimePart(resource.File.ContentType.MimeType)
            {
                Content = new MimeContent(resourceContent),
                ContentDisposition = new ContentDisposition(ContentDisposition.Inline) { FileName = filename },
                ContentTransferEncoding = ContentEncoding.Base64,
                ContentId = resource.Id
            };

            multipart.Add(resourcePart);
        }

        private static async Task CreateHtmlWithResourceIds(
            TextContentBody htmlBody, IReadOnlyList<TextContentResource> resources,
            ICrossPlatformFile targetHtmlFile, ISet<string> referencedResourceIds
        )
        {
            // The conversion below is synchronous, so it is moved off the main thread first.
            await AwaitExtensions.SwitchOffMainThreadAsync(CancellationToken.None);

            var encoding = htmlBody.File.ContentType.GetEncoding();
            // BOM detection is off, so the file is read strictly with the encoding from its
            // content type.
            using (var textReader = new StreamReader(await htmlBody.File.ReadStreamAsync(), encoding, false))
            using (var textWriter = new StreamWriter(await targetHtmlFile.GetWritableStreamAsync(),
                encoding is UTF8Encoding ? new UTF8Encoding(false) : encoding))
            {
                var transformer = new ResourceIdReplacingHtmlConverter(encoding, resources, referencedResourceIds);
                transformer.Convert(textReader, textWriter);
            }
        }

        /// <summary>
        /// Performs the reverse of the import rewrite: a bare resource file name in an img src
        /// becomes a cid: reference.
        /// </summary>
        private class ResourceIdReplacingHtmlConverter : HtmlToHtml
        {
            private readonly IReadOnlyList<TextContentResource> _resources;
            /// <summary>
            /// Set supplied by the caller. It is filled during Convert and then read by
            /// CreateMessageAsync to choose which resources to attach.
            /// </summary>
            private readonly ISet<string> _referencedResourceContentIds;

            public ResourceIdReplacingHtmlConverter(
                Encoding encoding, IReadOnlyList<TextContentResource> resources, ISet<string> referencedResourceContentIds
            )
            {
                _resources = resources;
                _referencedResourceContentIds = referencedResourceContentIds;
                InputEncoding = encoding;
                OutputEncoding = encoding;
                HtmlTagCallback = ContentIdReplacingTagCallback;
            }

            private void ContentIdReplacingTagCallback(HtmlTagContext context, HtmlWriter htmlWriter)
            {
                if (context.TagId == HtmlTagId.Image && !context.IsEndTag)
                {
                    context.WriteTag(htmlWriter, false);

                    foreach (var attribute in context.Attributes)
                    {
                        // Only bare names without "/" or ":" are treated as resource files. A name
                        // such as "resource-0.png" is looked up, while absolute URLs, paths and
                        // existing cid: values are copied unchanged.
                        if (attribute.Id == HtmlAttributeId.Src && attribute.Value != null && !attribute.Value.Contains("/") && !attribute.Value.Contains(":"))
                        {
                            htmlWriter.WriteAttributeName(attribute.Name);

                            // Exact, case-sensitive match on the file name; the first matching
                            // resource wins.
                            var resource = _resources.FirstOrDefault(res => res.File.Name.Equals(attribute.Value));
                            if (resource != null)
                            {
                                htmlWriter.WriteAttributeValue(PART_CONTENTID_PREFIX + resource.Id);
                                _referencedResourceContentIds.Add(resource.Id);
                            }
                            else
                            {
                                // A bare name with no matching resource keeps its original value.
                                htmlWriter.WriteAttributeValue(attribute.Value);
                            }
                        }
                        else
                        {
                            htmlWriter.WriteAttribute(attribute);
                        }
                    }
                }
                else
                {
                    context.WriteTag(htmlWriter, true);
                }
            }
        }
    }
}
