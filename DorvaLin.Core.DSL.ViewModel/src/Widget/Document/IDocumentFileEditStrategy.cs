using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.Files.Document;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    /// <summary>
    /// Checks out, opens and saves documents that are edited in external apps.
    /// </summary>
    public interface IDocumentFileEditStrategy
    {
        /// <summary>
        /// Checks out the document before it is edited; a null token means the check-out cannot be
        /// cancelled.
        /// </summary>
        Task CheckoutDocumentAsync(IDocumentFile documentFile, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Will start a matching app for the document. If no app is available it will fallback to open the file
        /// via the androids default protocol.
        /// This method should be called, whenever the user taps on a document related button.
        /// </summary>
        Task InitialEditDocumentAsync(IDocumentFile documentFile, bool displayAppChooser = false);

        /// <summary>
        /// Similar to StartEditDocument(...), but is supposed to be called when the system re-opens the editor.
        /// This method is supposed to be used when the user already opened the document once (made already changes)
        /// and wants to continue editing. The editor will be called with a dialog that asks the user, whether the changes
        /// should be discarded or whether they should be continued. This distinction has to be made here (not in StartEdit(...))
        /// because this behavior is only important when re-opening a file, which is currently open.
        /// </summary>
        Task EditDocumentAsync(IDocumentFile documentFile, bool displayAppChooser = false);

        /// <summary>
        /// Save the current [externalFile] to the [hostFile], i.e. uploading the file from the local storage to the server.
        /// </summary>
        Task SaveDocumentAsync(IDocumentFile documentFile, CancellationToken? cancellationToken = null);
    }
}
