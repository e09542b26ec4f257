/*
 * Bundles a document action with an optional file to check in as an open-record-form parameter;
 * both values are set once in the constructor and are read-only.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    using VelreRa.Storage;
    using DorvaLin.Core.DSL.ViewModel.Navigation;

    public sealed class DocumentActionGroupParameter : OpenRecordFormParameter
    {
        #region Public Properties

        public DocumentAction DocumentAction { get; }

        public ICrossPlatformFile FileToCheckIn { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Omitting fileToCheckIn leaves FileToCheckIn null.
        /// </summary>
        public DocumentActionGroupParameter(
            DocumentAction documentAction, ICrossPlatformFile fileToCheckIn = null)
        {
            DocumentAction = documentAction;
            FileToCheckIn = fileToCheckIn;
        }

        #endregion
    }
}
