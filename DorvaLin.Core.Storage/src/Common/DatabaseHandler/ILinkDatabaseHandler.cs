/*
 * Declares asynchronous loading, saving and sync bookkeeping for links between objects identified
 * by type and GUID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Common.DatabaseHandler
{
    public interface ILinkDatabaseHandler
    {
        /// <summary>
        /// linkQueryDescriptions is optional and defaults to null. The next overload accepts
        /// several target types at once but takes no descriptions.
        /// </summary>
        Task<IEnumerable<LinkResultObject>> LoadLinks(
            ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null);

        Task<IEnumerable<LinkResultObject>> LoadLinks(
            ObjectTypeName sourceObjectTypeName, GUID sourceGuid, IReadOnlyCollection<ObjectTypeName> targetObjectTypeNames);

        /// <summary>
        /// Links to create and links to delete are passed together in one call.
        /// </summary>
        Task SaveLinks(IReadOnlyCollection<LinkObject> linksToCreate, IReadOnlyCollection<LinkObject> linksToDelete);

        Task<IEnumerable<OpenSync.Database.Model.OpenSyncLink>> GetChangedLinks();
        /// <summary>
        /// Takes a List of the same OpenSyncLink model type that GetChangedLinks returns.
        /// </summary>
        Task ClearUploadedLinks(List<OpenSync.Database.Model.OpenSyncLink> uploadedChanges);
        Task UpdateLinks(IEnumerable<SyncLink> links);
        /// <summary>
        /// Keys are strings here, unlike the GUID-typed keys of the load methods.
        /// </summary>
        Task RemoveLinks(IEnumerable<string> linkGuids);
    }
}
