/*
 * Lists free/busy states, with Unknown as the default zero value.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking
{
    public enum FreeBusyState
    {
        Unknown,
        Free,
        Busy
    }
}
