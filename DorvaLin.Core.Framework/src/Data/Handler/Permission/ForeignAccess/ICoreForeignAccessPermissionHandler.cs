/*
 * Public contract for foreign access permissions: a settable current level, the available levels
 * with lookup by level type, a change event, and internal factories for the foreign edit
 * permission field handler and suggestion provider.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;

namespace DorvaLin.Core.Framework.Data.Handler.Permission.ForeignAccess {
    public interface ICoreForeignAccessPermissionHandler {
        ICoreForeignAccessPermissionLevel Level { get; set; }

        IEnumerable<ICoreForeignAccessPermissionLevel> AvailableLevels { get; }
        bool TryGetLevel( CoreForeignAccessPermissionLevelType levelType, out ICoreForeignAccessPermissionLevel level );

        event CoreForeignAccessPermissionsChangedEventHandler Changed;

        internal IFieldHandler CreateForeignEditPermissionFieldHandler();
        internal ISuggestionProvider CreateForeignEditPermissionSuggestionProvider();
    }
}
