using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Form
{
    /// <summary>
    /// Provides information about a data object form's status after it has been closed modally.
    /// </summary>
    public sealed class DataObjectModalFormResult : ModalFormResult
    {
        /// <summary>
        /// The record shown in the form when it was closed.
        /// </summary>
        public ICoreDataObject DataObject { get; }

        public bool DataObjectWasNewlyCreated { get; }

        public DataObjectModalFormResult(ModalFormResultType type, ICoreDataObject dataObject, bool newlyCreatedRecord) : base(type)
        {
            DataObject = dataObject;
            DataObjectWasNewlyCreated = newlyCreatedRecord;
        }
    }
}
