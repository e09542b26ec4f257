using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Form
{
    /// <summary>
    /// Provides information about a task card scanner form's status after it has been closed modally.
    /// </summary>
    internal class OpenCardScannerModalFormResult : ModalFormResult
    {
        /// <summary>
        /// Always created as confirmed; the parameters carry the outcome.
        /// </summary>
        public OpenCardScannerModalFormResult() : base(ModalFormResultType.Positive)
        {

        }

        public CardScannerOpeningParameters OpeningParameters { get; set; }
    }
}
