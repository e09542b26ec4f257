/*
 * Declares an item holding one data object, with its Gguid and a reference to it. It can await
 * loading, optionally also awaiting a cache refresh.
 */
using LorleRix.DomainEntity;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IContextItemWithDataObject : IContextItemWithObjectType
	{
        GUID Gguid { get; }
        ICoreDataObject DataObject { get; }
        CoreDataObjectReference CoreDataObjectReference { get; }
        Task WaitLoadingAsync(bool waitForCacheRefresh);
    }
}
