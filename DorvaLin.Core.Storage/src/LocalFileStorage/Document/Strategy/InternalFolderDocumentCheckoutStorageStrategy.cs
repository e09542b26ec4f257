/*
 * Stores checked-out documents in the session data folder, in DocumentCheckout/<GGUID>/, with one
 * subfolder per data object. Deleting removes that object's whole subfolder, but only when it
 * exists, so deleting a document that was never checked out does nothing.
 */
using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity;
using VelreRa.Storage;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy
{
	public class InternalFolderDocumentCheckoutStorageStrategy : DocumentStorageStrategyBase, IDocumentCheckoutStorageStrategy
	{
		private const string FOLDER_CHECKOUT = "DocumentCheckout";

		private readonly ISession _session;

		public InternalFolderDocumentCheckoutStorageStrategy(IStorageProvider storageProvider, ISession session)
			: base(storageProvider)
		{
			_session = session;
		}

		public override async Task DeleteAsync(IDataObject dataObject)
		{
			ICrossPlatformFolder folder = GetFolder(dataObject);

			if (await folder.ExistsAsync())
			{
				await folder.DeleteAsync();
			}
		}        

		protected override ICrossPlatformFolder GetFolder(IDataObject dataObject)
		{
			// The data folder is used, not the cache folder that the view strategy uses, so
			// checked-out files sit apart from cached view files.
			return
				_session.DataFolder.GetSubFolder(FOLDER_CHECKOUT)
					.GetSubFolder(dataObject.GGUID);
		}
	}
}
