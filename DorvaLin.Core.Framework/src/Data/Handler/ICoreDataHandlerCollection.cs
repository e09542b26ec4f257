/*
 * Internal collection of the data handlers built for one core data object by the factory. It
 * exposes its handlers both as an enumerable sequence of ICoreDataHandler and through ten typed
 * properties, one per handler kind.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.Handler.ComplexValue;
using DorvaLin.Core.Framework.Data.Handler.DependentObject;
using DorvaLin.Core.Framework.Data.Handler.Duplication;
using DorvaLin.Core.Framework.Data.Handler.Editing;
using DorvaLin.Core.Framework.Data.Handler.Hierarchy;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Handler.Permission;
using DorvaLin.Core.Framework.Data.Handler.Recurrences;
using DorvaLin.Core.Framework.Data.Handler.Tagging;
using DorvaLin.Core.Framework.Data.Handler.TypeStatus;

namespace DorvaLin.Core.Framework.Data.Handler {
    /// <remarks>
    ///   This is an internal interface since the actual behavior should be
    ///   (and actually is) encapsulated within the dedicated data handlers.
    /// </remarks>
    internal interface ICoreDataHandlerCollection : IEnumerable<ICoreDataHandler> {
        ICorePermissionHandler PermissionHandler { get; }
        ICoreDependentObjectHandler DependentObjectHandler { get; }
        /// <summary>
        /// This property is typed as the internal link handler, so callers here also get hook
        /// registration, link creation, uncommitted links and summaries, not just the public
        /// ICoreLinkHandler members.
        /// </summary>
        ICoreInternalLinkHandler LinkHandler { get; }
        ICoreHierarchyHandler HierarchyHandler { get; }
        ICoreTypeStatusHandler TypeStatusHandler { get; }
        ICoreComplexValueHandler ComplexValueHandler { get; }
        ICoreEditingHandler EditingHandler { get; }
        ICoreDuplicationHandler DuplicationHandler { get; }
        ICoreTagHandler TagHandler { get; }

        ICoreRecurrenceHandler RecurrenceHandler { get; }
    }
}
