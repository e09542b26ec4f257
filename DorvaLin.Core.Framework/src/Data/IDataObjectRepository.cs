/*
 * Loads, updates, reloads and deletes data objects asynchronously and exposes an
 * IObjectTypeTracker. UpdateAsync returns an ICoreDataObject, which need not be the instance
 * passed in, and takes an interactive flag and an optional cancellation token source.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Validation;

namespace DorvaLin.Core.Framework.Data
{
    public interface IDataObjectRepository
    {
        /// <summary>
        /// Cancellation token is nullable and defaults to null, so no token is passed unless given.
        /// </summary>
        Task<ICoreDataObject> GetAsync(
            ObjectType objectType, GUID gguid, DataLoadingOptions options = null, CancellationToken? cancellationToken = default);

        Task<ICoreDataObject> UpdateAsync(
            ICoreDataObject coreDataObject, bool interactive = true, CancellationTokenSource cancellationTokenSource = null);

        /// <summary>
        /// Reload from a wrapper already in hand, or by object type name and GUID in the next
        /// overload.
        /// </summary>
        Task ReloadAsync(ICoreDataObject coreDataObject, CancellationToken? cancellationToken = default);

        Task ReloadAsync(ObjectTypeName objectTypeName, GUID gguid, CancellationToken? cancellationToken = default);

        Task DeleteAsync(ICoreDataObject coreDataObject);

        IObjectTypeTracker ObjectTypeTracker { get; }
    }
}
