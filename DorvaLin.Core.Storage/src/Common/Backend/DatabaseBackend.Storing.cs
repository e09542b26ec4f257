/*
 * Persists data objects, view objects and offline files by passing them to the data object and
 * view object database handlers and the offline file repository. Most paths call
 * CheckOfflineStatus first. CreateFile combines writing the file with recording its metadata for a
 * later upload.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Backend
{
	public partial class DatabaseBackend : ILocalBackend
	{
		/// <summary>
		/// Runs CheckOfflineStatus before the handler call, as every other store path here except
		/// StoreOfflineFile does.
		/// </summary>
		public async Task StoreDataObject(IDataObject dataObject, GUID gguid)
		{
			CheckOfflineStatus();
			await _dataObjectDatabaseHandler.StoreCreatedDataObject(dataObject, gguid);
		}

		public async Task StoreOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId, ICrossPlatformFile file)
		{
			await _offlineFileRepository.RecordFiles.StoreOfflineFileAsync(objectTypeName, gguid, fileId, file);
		}

		public async Task StoreUpdatedDataObject(IDataObject dataObject)
		{
			CheckOfflineStatus();
			await _dataObjectDatabaseHandler.StoreUpdatedDataObject(dataObject);
		}

		public async Task StoreChangedDataObject(IDataObject dataObject)
		{
			CheckOfflineStatus();
			// Goes to the same handler method as StoreUpdatedDataObject.
			await _dataObjectDatabaseHandler.StoreUpdatedDataObject(dataObject);
		}

		public async Task<DataObjectTag> UpdateDataObject(IDataObject dataObject, bool forAsync)
		{
			CheckOfflineStatus();
			await _dataObjectDatabaseHandler.UpdateDataObject(dataObject);

			// The tag is built from the object's properties, which are read after the handler call
			// completes.
			return new DataObjectTag(dataObject.ObjectTypeName, dataObject.GGUID, dataObject.ETag);
		}

		public async Task<DataObjectTag> UpdateDataObject(IDataObject dataObject)
		{
			return await UpdateDataObject(dataObject, false);
		}

		public async Task UpdateViewObject(IViewObject viewObject)
		{
			CheckOfflineStatus();
			await _viewObjectDatabaseHandler.UpdateViewObject(viewObject);
		}

		public async Task CreateFile(ObjectTypeName objectTypeName, GUID gguid, ICrossPlatformFile file, string fileExtension)
		{
			// Called outside the try block, so an exception it throws is not wrapped in the
			// BackendException below.
			CheckOfflineStatus();
			try
			{
				const string attachment = "0";
				// The file is stored under the fixed id before its info is recorded for pending
				// upload, and both steps use the same id.
				await StoreOfflineFile(objectTypeName, gguid, attachment, file);
				await _dataObjectDatabaseHandler.StoreFileInfoForPendingUpload(objectTypeName, gguid, attachment, fileExtension);
			}
			catch (Exception ex)
			{
				throw new LorleRix.Backend.BackendException("Error while creating offline file", ex);
			}
		}
	}
}
