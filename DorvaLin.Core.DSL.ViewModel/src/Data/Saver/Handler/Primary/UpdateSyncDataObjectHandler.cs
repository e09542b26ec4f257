/*
 * Primary saving handler for existing data objects whose external permissions require saving as a
 * sync record, when the server supports saving those permissions with the object. It saves through
 * the backend's UpdateSyncDataObject and returns the resulting tag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Primary
{
	public class UpdateSyncDataObjectHandler : DataObjectSavingHandlerBase, IDataObjectPrimarySavingHandler
	{
		private readonly IBackend _backend;
		private readonly IFeatureSet _featureSet;
		private readonly IServerFeatureSet _serverFeatureSet;

		public UpdateSyncDataObjectHandler(IBackend backend, IFeatureSet featureSet, IServerFeatureSet serverFeatureSet)
		{
			_backend = backend;
			_featureSet = featureSet;
			_serverFeatureSet = serverFeatureSet;
		}

		public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
		{
			// All three must hold: the object is not new, it requires a sync record, and the
			// server feature is available.
			return Task.FromResult(
				!savingDataObject.IsNewDataObject
				&& coreDataObject.Permissions.External.RequiresSavingAsSyncRecord
				&& _serverFeatureSet.SaveSyncRecordPermissionsWithDataObjects.IsAvailable
			);
		}

		public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
		{
			// Dirtiness comes from the saving object alone; the core object is not consulted.
			return savingDataObject.IsDirty;
		}

		public async Task<DataObjectTag> SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject,
		                                           CancellationToken? cancellationToken)
		{
			// Passes whether the TagAsRecentlyUsed feature is available and returns the tag the
			// backend produces.
			return await _backend.UpdateSyncDataObject(savingDataObject, _featureSet.TagAsRecentlyUsed.IsAvailable);
		}
	}
}
