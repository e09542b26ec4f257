/*
 * Stores viewed documents under the session cache folder, in DocumentCache/<GGUID>/, with one
 * subfolder per data object. Deleting removes that object's subfolder, and clearing empties
 * DocumentCache but keeps the folder itself.
 */
using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity;
using VelreRa.Storage;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy
{
	public class CachingDocumentViewStorageStrategy : DocumentStorageStrategyBase, IDocumentViewStorageStrategy
	{
		private const string FOLDER_DOCUMENTCACHE = "DocumentCache";
		private readonly ISession _session;

		public CachingDocumentViewStorageStrategy(IStorageProvider storageProvider,ISession session) : base(storageProvider)
		{
			_session = session;
		}

		public override async Task DeleteAsync(IDataObject dataObject)
		{
			ICrossPlatformFolder folder = GetFolder(dataObject);

			// The existence check lets deleting a document that was never cached finish without
			// doing anything.
			if (await folder.ExistsAsync())
			{
				await folder.DeleteAsync();
			}
		}

		public async Task ClearAsync()
		{
			// The root path comes from the session on each call, so clearing only affects the
			// current session's cache folder.
			await GetRootFolder().DeleteContentsAsync();
		}

		protected override ICrossPlatformFolder GetFolder(IDataObject dataObject)
		{
			return GetRootFolder().GetSubFolder(dataObject.GGUID);
		}

		private ICrossPlatformFolder GetRootFolder()
		{
			return _session.CacheFolder.GetSubFolder(FOLDER_DOCUMENTCACHE);
		}
	}
}
