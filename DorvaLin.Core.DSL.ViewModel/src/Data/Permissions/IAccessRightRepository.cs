/*
 * Declares access rights in two sets, all permission rights and enabled ones, plus a per-right
 * enabled check.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Data.Permissions
{
    public interface IAccessRightRepository
    {
        IEnumerable<AccessRight> PermissionRights { get; }

        IEnumerable<AccessRight> EnabledPermissionRights { get; }

        bool IsEnabled(AccessRight accessRight);
    }
}
