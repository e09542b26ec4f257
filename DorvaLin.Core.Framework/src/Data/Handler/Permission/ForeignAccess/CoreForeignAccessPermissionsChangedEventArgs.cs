using System;

namespace DorvaLin.Core.Framework.Data.Handler.Permission.ForeignAccess
{
    /// <summary>
    /// Raised when the foreign access permissions of a data object changed.
    /// </summary>
    public class CoreForeignAccessPermissionsChangedEventArgs : EventArgs
    {
    }
}
