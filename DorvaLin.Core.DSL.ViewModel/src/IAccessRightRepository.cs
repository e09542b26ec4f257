/*
 * Lists all permission rights and the enabled subset, and checks whether a single right is
 * enabled.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel
{
    public interface IAccessRightRepository
    {
        IEnumerable<AccessRight> PermissionRights { get; }
        IEnumerable<AccessRight> EnabledPermissionRights { get; }
        bool IsEnabled(AccessRight accessRight);
    }
}
