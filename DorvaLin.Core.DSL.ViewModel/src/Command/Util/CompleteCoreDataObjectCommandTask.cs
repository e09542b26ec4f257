/*
 * Builds a command task whose result is the complete data object behind a command. The constructor
 * registers GetCompleteCoreDataObjectAsync as the result function, which takes an
 * ICompleteCoreDataObjectAccessor from the execution context's source object and asks it to load
 * through the stored repository.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Util;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Util
{
	public class CompleteCoreDataObjectCommandTask : CommandTask<ICoreDataObject>
	{
        private readonly IDataObjectRepository _dataObjectRepository;

        public CompleteCoreDataObjectCommandTask(IDataObjectRepository dataObjectRepository, CommandHandler commandHandler) : base(commandHandler)
		{
			_dataObjectRepository = dataObjectRepository;
			SetResultFunc(GetCompleteCoreDataObjectAsync);
		}

		private Task<ICoreDataObject> GetCompleteCoreDataObjectAsync()
		{
			// try to use the data accessor
			if (!ExecutionContext.TryGetSourceObject(out ICompleteCoreDataObjectAccessor dataObjectAccessor))
			{
				// no way to retrieve data object
				return Task.FromResult<ICoreDataObject>(null);
			}
			
			// How the object is fetched, and whether it is cached, is left to the accessor.
			return dataObjectAccessor.GetAsync(_dataObjectRepository);
		}
	}
}
