/*
 * Internal loader that returns data objects by type name and GUID, either through a cached variant
 * that accepts loading options or through a variant that takes an etag.
 */
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Loader
{
    internal interface ICoreDataObjectLoader
    {
        /// <summary>
        /// The options and the nullable cancellation token both default to null.
        /// </summary>
        Task<IDataObject> LoadCachedAsync(ObjectTypeName objectTypeName, GUID gguid, DataLoadingOptions options = null, CancellationToken? cancellationToken = null);
        Task<IDataObject> LoadAsync(ObjectTypeName objectTypeName, GUID gguid, string etag, CancellationToken? cancellationToken = null);
    }
}
