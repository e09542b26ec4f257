/*
 * Runs duplicate checks for a data object started from a form, either automatically or on manual
 * request, each yielding its result asynchronously.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck
{
    public interface IAddressDuplicateCheckHandler
    {
        Task<DuplicateCheckResult> AutomaticCheck(ICoreDataObject coreDataObject, IFormViewModel sourceForm);

        Task<DuplicateCheckResult> ManualCheck(ICoreDataObject coreDataObject, IFormViewModel sourceForm);
    }
}
