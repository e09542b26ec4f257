using System;

namespace DorvaLin.Core.Framework.Data.Saver
{
    /// <summary>
    /// A saving step failed. ErrorMessageToDisplay, when set, is the text shown to the user instead
    /// of a general save error.
    /// </summary>
    public class SaveFailedException : SaveException
    {
        public SaveFailedException()
        {
        }

        public SaveFailedException(string message)
            : base(message)
        {
        }

        public SaveFailedException(string message, Exception innerBackendException)
            : base(message, innerBackendException)
        {
        }

        public SaveFailedException(ICoreDataObject mainCoreDataObject, bool mainDataObjectWasSaved, Exception innerBackendException)
            : base(mainCoreDataObject, mainDataObjectWasSaved, innerBackendException)
        {
        }

        public string ErrorMessageToDisplay { get; set; }
    }
}
