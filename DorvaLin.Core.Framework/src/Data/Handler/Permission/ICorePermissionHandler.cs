/*
 * Public permission handler that bundles three sub-handlers, direct, foreign access and external,
 * with an overall availability flag, an internal writability override and a change event of its
 * own.
 */
using System;
using DorvaLin.Core.Framework.Data.Handler.Permission.Direct;
using DorvaLin.Core.Framework.Data.Handler.Permission.External;
using DorvaLin.Core.Framework.Data.Handler.Permission.ForeignAccess;
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.Framework.Data.Handler.Permission {
    public interface ICorePermissionHandler : ICoreDataHandler {
        bool Available { get; } // external and/or direct permissions available

        internal CoreDataObjectWritabilityOverride DataObjectWritabilityOverride { get; }

        ICoreDirectPermissionHandler Direct { get; }

        ICoreForeignAccessPermissionHandler ForeignAccess { get; }

        ICoreExternalPermissionHandler External { get; }

        event EventHandler Changed;
    }
}
