/*
 * Loads a data object by object type and GUID at most once per accessor instance. The first
 * GetAsync call starts the load under a lock and caches the task, and later calls, even with
 * another repository, return that same task.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Util
{
	public class CompleteCoreDataObjectDownloaderAccessor : ICompleteCoreDataObjectAccessor
	{
		private readonly ObjectType _objectType;
		private readonly GUID _guid;
		private readonly object _coreDataObjectGetLock = new object();
		private Task<ICoreDataObject> _coreDataObjectTask;

		public CompleteCoreDataObjectDownloaderAccessor(ObjectType objectType, GUID guid)
		{
			_objectType = objectType;
			_guid = guid;
		}

		public Task<ICoreDataObject> GetAsync(IDataObjectRepository dataObjectRepository)
		{
			lock (_coreDataObjectGetLock)
			{
				if (_coreDataObjectTask == null)
				{
					// The load does not tag the object as recently used.
					_coreDataObjectTask = dataObjectRepository.GetAsync(_objectType, _guid,
						new DataLoadingOptions()
							.WithTagAsRecentlyUsed(false));
				}
			}

			// A cached task that faulted or was cancelled is returned again, so later callers see
			// the same outcome.
			return _coreDataObjectTask;
		}
	}
}
