/*
 * Declares a single data object item that reports whether it is editing and saves asynchronously,
 * returning a data object.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IDataObjectContextItem : IContextItemWithDataObject
    {
        bool Editing { get; }
		Task<ICoreDataObject> SaveAsync();
    }
}
