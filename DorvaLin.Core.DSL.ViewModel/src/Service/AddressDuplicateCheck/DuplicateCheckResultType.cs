/*
 * Lists the four outcomes a duplicate check on an address can end with.
 */
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck
{
    public enum DuplicateCheckResultType
    {
        NoDuplicatesFound,
        Cancelled,
        DuplicateIgnored,
        DuplicateSelected
    }
}
