/*
 * Tells whether a file is unlocked or locked, and by whom.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    public enum FileLockState
    {
        NotLocked,
        LockedByOtherUser,
        LockedByCurrentUser
    }
}
