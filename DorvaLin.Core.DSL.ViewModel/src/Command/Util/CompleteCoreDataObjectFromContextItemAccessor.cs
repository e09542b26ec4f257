/*
 * Supplies the data object held by a context item, waiting for the item's loading to finish before
 * reading it, rather than querying the repository.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Util
{
	public class CompleteCoreDataObjectFromContextItemAccessor : ICompleteCoreDataObjectAccessor
	{
		private readonly IContextItemWithDataObject _contextItem;

		public CompleteCoreDataObjectFromContextItemAccessor(IContextItemWithDataObject contextItem)
		{
			_contextItem = contextItem;
		}

		public async Task<ICoreDataObject> GetAsync(IDataObjectRepository dataObjectRepository)
		{
			await _contextItem.WaitLoadingAsync(false);

			// The object is read only after the wait, so it reflects the item's loaded state.
			return _contextItem.DataObject;
		}
	}
}
