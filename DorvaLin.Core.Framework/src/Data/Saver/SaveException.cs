using System;

namespace DorvaLin.Core.Framework.Data.Saver
{
    /// <summary>
    /// Saving a data object failed. Tells whether the main data object itself was saved before the
    /// failure (for example when only a secondary saving step failed) and carries the backend's
    /// exception.
    /// </summary>
    public class SaveException : Exception
    {
        public SaveException()
        {
        }

        public SaveException(ICoreDataObject mainCoreDataObject, bool mainDataObjectWasSaved, Exception innerBackendException)
            : base(innerBackendException?.Message, innerBackendException)
        {
            MainCoreDataObject = mainCoreDataObject;
            MainDataObjectWasSaved = mainDataObjectWasSaved;
            InnerBackendException = innerBackendException;
        }

        protected SaveException(string message, Exception innerBackendException = null)
            : base(message, innerBackendException)
        {
            InnerBackendException = innerBackendException;
        }

        public ICoreDataObject MainCoreDataObject { get; }

        public bool MainDataObjectWasSaved { get; }

        public Exception InnerBackendException { get; }
    }
}
