/*
 * Kinds of external permission handling; None is zero, the default.
 */
namespace DorvaLin.Core.Framework.Data.Handler.Permission.External {
    public enum CoreExternalPermissionKind {
        None,
        InvitationManagement,
        ExchangeSync,
        Teams
    }
}
