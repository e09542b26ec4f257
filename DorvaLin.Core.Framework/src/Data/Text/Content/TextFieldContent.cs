/*
 * Holds a text field's content as a folder of bodies and resources, with chainable setters that
 * mark it unavailable, read-only, non-empty or formatting-disabled. Editing is copy-then-swap:
 * CreateEditingFolderAsync copies every body and resource file into a new subfolder of the base
 * storage, and ApplyEditingFolderAsync makes that copy the current folder and recomputes
 * emptiness. Folders that get replaced are kept in a list and only released by Dispose, which also
 * releases the current folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
    internal class TextFieldContent : ITextFieldContent, IDisposable
    {
        /// <summary>
        /// May be null. In that case the constructor creates a folder with no storage and
        /// CreateEditingFolderAsync always returns null.
        /// </summary>
        private readonly ICrossPlatformFolder _baseStorageFolder;
        private IEditingTextContentFolder _folder;
        /// <summary>
        /// Created on the first ApplyEditingFolderAsync. It holds each folder that was swapped out,
        /// and they are released only in Dispose.
        /// </summary>
        private IList<ITextContentFolder> _foldersToDispose;

        public bool Available => Folder != null && Folder.Bodies.Any();
        public bool Editable => Available && _editable;
        /// <summary>
        /// An available folder counts as empty until MarkNonEmptyContent clears _empty or
        /// ApplyEditingFolderAsync recomputes it.
        /// </summary>
        public bool Empty => !Available || _empty;
        public string ETag { get; set; }
        public TextFieldProblem? Problem { get; private set; }
        public bool FormattingDisabled { get; private set; }
        public ITextContentFolder Folder => _folder;

        private bool _editable = true;
        private bool _empty = true;

        /// <summary>
        /// A single shared instance built with no base storage, so the constructor never calls
        /// GetSubFolder for it.
        /// </summary>
        internal static TextFieldContent Unavailable { get; } = new TextFieldContent(null).MakeUnavailable();

        internal TextFieldContent(ICrossPlatformFolder baseStorageFolder)
        {
            _baseStorageFolder = baseStorageFolder;
            // Each instance gets its own subfolder under a freshly generated name, so instances
            // sharing a base folder do not collide.
            var folder = baseStorageFolder?.GetSubFolder(GUID.Generate());
            _folder = new TextContentFolder(folder);
        }

        private TextFieldContent MakeUnavailable()
        {
            _folder = new TextContentFolder(null);
            return this;
        }

        public TextFieldContent MakeUnavailable(TextFieldProblem problem)
        {
            _folder = new TextContentFolder(null);
            Problem = problem;
            return this;
        }

        public TextFieldContent MakeReadonly()
        {
            _editable = false;
            return this;
        }

        public TextFieldContent MakeReadonly(TextFieldProblem problem)
        {
            _editable = false;
            Problem = problem;
            return this;
        }

        public TextFieldContent MarkNonEmptyContent()
        {
            _empty = false;
            return this;
        }

        public TextFieldContent DisableFormatting()
        {
            FormattingDisabled = true;
            return this;
        }

        public TextFieldContent AddBody(TextContentBody body)
        {
            _folder.SetBody(body);
            return this;
        }

        public TextFieldContent AddResource(TextContentResource resource)
        {
            _folder.AddResource(resource);
            return this;
        }

        /// <summary>
        /// Returns null unless there is base storage and the content is both available and
        /// editable. Bodies are copied first, then resources, one file at a time. Each copy keeps
        /// the file name and content type, and resources also keep their Id and original filename.
        /// </summary>
        public async Task<IEditingTextContentFolder> CreateEditingFolderAsync()
        {
            if (_baseStorageFolder == null || !Available || !Editable)
            {
                return null;
            }

            var folder = _baseStorageFolder.GetSubFolder(GUID.Generate());
            var editingFolder = new TextContentFolder(folder);

            foreach (var body in _folder.Bodies)
            {
                var file = editingFolder.GetFile(body.File.Name, body.File.ContentType);
                await body.File.CopyToAsync(file);
                editingFolder.SetBody(new TextContentBody(file));
            }

            foreach (var resource in _folder.Resources)
            {
                var file = editingFolder.GetFile(resource.File.Name, resource.File.ContentType);
                await resource.File.CopyToAsync(file);
                editingFolder.AddResource(new TextContentResource(resource.Id, file, resource.OriginalFilename));
            }

            return editingFolder;
        }

        public async Task ApplyEditingFolderAsync(IEditingTextContentFolder editingFolder)
        {
            if (!Available || !Editable)
            {
                return;
            }
            // Applying the folder that is already current would put it on the dispose list while
            // it is still in use.
            if (editingFolder == null || _folder == editingFolder)
            {
                return;
            }
            if (_foldersToDispose == null)
            {
                _foldersToDispose = new List<ITextContentFolder>();
            }
            // The old folder is not released here, only queued for Dispose.
            _foldersToDispose.Add(_folder);

            _folder = editingFolder;
            // Emptiness must be recomputed because Folder now points at the edited copy.
            _empty = await CalculateEmptyAsync();
        }

        /// <summary>
        /// Checks run in order: no bodies gives true; a plain-text file that exists with more than
        /// 0 bytes gives false; a missing or 0-byte plain text with no HTML body gives true.
        /// Otherwise the HTML body decides, and if neither type is present the result is false. For
        /// example, a 0-byte plain text alone is empty, while one of 12 bytes is not.
        /// </summary>
        private async Task<bool> CalculateEmptyAsync()
        {
            if (!Folder.Bodies.Any())
            {
                return true;
            }

            if (Folder.TryGetBodyWithMimeType("text/plain", out var body))
            {
                // Some Valvador Windows desktop clients wrongly reported that they've sent HTML, as there was a problem with body parts sorting
                // As we've found out, this occurs only if no attachments have been added to the body
                // This hack is for tackling cases in which the layout would be wrongly considered as empty
                // If plain text body content became HTML, we because of conversion would extract only certain tags, i.e. look for non-empty HTML
                try
                {
                    if (await body.File.ExistsAsync() && await body.File.GetSizeAsync() > 0)
                    {
                        return false;
                    }
                    if (!Folder.TryGetBodyWithMimeType("text/html", out _))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            // Also reached when a plain-text check threw, or when the plain text was empty but an
            // HTML body exists.
            if (Folder.TryGetBodyWithMimeType("text/html", out body))
            {
                var contentInfo = await Formats.HtmlTextFieldContentConverter.GetHtmlBodyInfoAsync(body);
                return contentInfo.IsEmpty;
            }

            return false;
        }

        public void Dispose()
        {
            if (_foldersToDispose != null)
            {
                foreach (var folder in _foldersToDispose)
                {
                    // Each release is started but not awaited.
                    folder.DisposeAsync().Forget();
                }
                _foldersToDispose = null;
            }

            var folderTobeDisposed = _folder;
            // A storage-less folder is put in place before the old one is released, so Folder is
            // never null after Dispose.
            _folder = new TextContentFolder(null);
            folderTobeDisposed?.DisposeAsync().Forget();
        }
    }
}
