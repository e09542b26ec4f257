/*
 * Internal permission handler that combines the public permission and data handler contracts with
 * factories for foreign edit permission field handlers and suggestion providers.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;

namespace DorvaLin.Core.Framework.Data.Handler.Permission {
    internal interface ICoreInternalPermissionHandler : ICorePermissionHandler, ICoreDataHandler {
        IFieldHandler CreateForeignEditPermissionFieldHandler();
        ISuggestionProvider CreateForeignEditPermissionSuggestionProvider();
    }
}
