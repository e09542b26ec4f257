/*
 * Carries the outcome of an address duplicate check: the result type and, optionally, the selected
 * data object, which stays null unless the caller passes one.
 */
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck
{
    public class DuplicateCheckResult
    {
        public DuplicateCheckResultType Type { get; }
        public ICoreDataObject SelectedCoreDataObject { get; }

        public DuplicateCheckResult(DuplicateCheckResultType type, ICoreDataObject selectedCoreDataObject = null)
        {
            Type = type;
            SelectedCoreDataObject = selectedCoreDataObject;
        }
    }
}
