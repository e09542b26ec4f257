using DorvaLin.Core.Framework.Data.Permission.Level;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public static class CoreForeignAccessPermissionLevelTypeExtensions
    {
        /// <summary>
        /// True when the foreign access level lets others edit the record (Edit, Delete or
        /// Unrestricted).
        /// </summary>
        public static bool IsAdvancedOrMoreEditable(this CoreForeignAccessPermissionLevelType type)
        {
            return type >= CoreForeignAccessPermissionLevelType.Edit;
        }
    }
}
