/*
 * Declares a checker that asynchronously updates conflicts for a data object's permission items,
 * reporting progress and accepting an optional cancellation token, and tells whether conflict
 * checking is allowed for an object.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking
{
    public interface IPermissionConflictChecker
    {
        Task UpdateConflictsAsync(ICoreDataObject coreDataObject,
            IEnumerable<IInternalPermissionItemViewModel> permissionItemViewModels,
            IProgressTracker progressTracker, CancellationToken cancellationToken = default(CancellationToken));

        bool ConflictCheckingAllowed(ICoreDataObject coreDataObject);
    }
}
