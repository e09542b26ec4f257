/*
 * Saves the user tags that were added to or removed from a data object, as a secondary save step.
 * It is used only when the server offers smart tags. It counts as dirty while either tag
 * collection has entries, and both collections go to the backend in a single call. ClearDirty
 * resets them afterwards.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Secondary
{
    public class SaveSmartUserTagsHandler : DataObjectSavingHandlerBase, IDataObjectSecondarySavingHandler
    {
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IBackend _backend;

        /// <summary>
        /// This save neither needs a fresh ETag nor changes the object's ETag, so it can run
        /// without refreshing the object's version.
        /// </summary>
        public bool RequiresUpToDateEtag { get { return false; } }

        public bool EtagChangesAfterSaving { get { return false; } }

        public SaveSmartUserTagsHandler(IServerFeatureSet serverFeatureSet, IBackend backend)
        {
            _serverFeatureSet = serverFeatureSet;
            _backend = backend;
        }

        public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            // Selection depends only on server support, not on the object, so IsDirty decides
            // whether any work is done.
            return Task.FromResult(_serverFeatureSet.SmartTags.IsAvailable);
        }

        public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            // Any single added or removed tag is enough to trigger a save.
            return savingDataObject.AddedUserTags.Any() || savingDataObject.RemovedUserTags.Any();
        }

        public void ClearDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
        {
            // Resets both pending tag collections at once, so IsDirty returns false until tags
            // change again.
            savingDataObject.ClearDirtyUserTags();
        }

        public async Task SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            // Tags are addressed by the object's type name and GUID, so the object must already
            // exist on the server.
            await _backend.SaveDataObjectSmartUserTags(savingDataObject.ObjectTypeName, savingDataObject.GGUID, savingDataObject.AddedUserTags, savingDataObject.RemovedUserTags, cancellationToken);
        }
    }
}
