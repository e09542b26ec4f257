/*
 * Content of a formatted text field: availability, editability, emptiness, etag, an optional
 * problem and its folder. It is edited by creating an editing folder and applying that folder
 * back.
 */
using System;
using System.Threading.Tasks;
using VelreRa;
using VelreRa.Storage;
using Newtonsoft.Json;
using MimeKit;

namespace DorvaLin.Core.Framework.Data.Text.Content
{
    public interface ITextFieldContent : IDisposable
    {
        bool Available { get; }
        bool Editable { get; }
        bool Empty { get; }

        string ETag { get; }

        TextFieldProblem? Problem { get; }

        bool FormattingDisabled { get; }

        ITextContentFolder Folder { get; }


        /// <summary>
        /// Creates a separate editing folder, so changes reach the content only through
        /// ApplyEditingFolderAsync.
        /// </summary>
        Task<IEditingTextContentFolder> CreateEditingFolderAsync();

        Task ApplyEditingFolderAsync(IEditingTextContentFolder editingFolder);
    }
}
