/*
 * Synchronizes the global script library bundle named by the scripting definition. The bundle's
 * Ref is the cache key for reading, storing and removing, and the online request also carries the
 * bundle's Hash and the cached etag.
 */
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Scripting;

namespace DorvaLin.Core.Storage.Database.Sync.Synchronizer
{
    public class ScriptLibrariesSynchronizer : MetadataSynchronizerBase<ScriptLibraryList>
    {
        private readonly ScriptingLibraryBundleDefinition _globalLibraryBundleDefinition;

        /// <summary>
        /// False when the scripting definition, its global libraries or their Ref is missing, or
        /// when Ref is empty. Run checks this first, so the other overrides use the bundle only
        /// when it exists.
        /// </summary>
        protected override bool IsActive => !string.IsNullOrEmpty(_globalLibraryBundleDefinition?.Ref);

        public ScriptLibrariesSynchronizer(IOnlineBackend onlineBackend, IMetadataDatabaseHandler metadataDatabaseHandler, ScriptingDefinition scriptingDefinition) :
            base(onlineBackend, metadataDatabaseHandler)
        {
            // The null-conditional access leaves the field null when no scripting definition is
            // given, which makes IsActive false.
            _globalLibraryBundleDefinition = scriptingDefinition?.GlobalLibraries;
        }

        protected override async Task<ScriptLibraryList> LoadStoredObject()
        {
            return await MetadataDatabaseHandler.GetScriptLibraries(_globalLibraryBundleDefinition.Ref);
        }

        protected override async Task<ScriptLibraryList> LoadOnline(string cachedEtag, System.Threading.CancellationToken? cancellationToken)
        {
            return await OnlineBackend.GetScriptLibraries(_globalLibraryBundleDefinition.Ref, _globalLibraryBundleDefinition.Hash, cachedEtag, cancellationToken);
        }

        protected override async Task StoreOffline(ScriptLibraryList updatedObject)
        {
            await MetadataDatabaseHandler.StoreScriptLibraries(updatedObject, _globalLibraryBundleDefinition.Ref);
        }

        protected override async Task RemoveCachedObject()
        {
            await MetadataDatabaseHandler.RemoveScriptLibraries(_globalLibraryBundleDefinition.Ref);
        }
    }
}
