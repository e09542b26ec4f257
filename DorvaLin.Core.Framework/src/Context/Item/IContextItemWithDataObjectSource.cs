/*
 * Declares an item whose data object source is initialized from a reference and checked for
 * validity. The source is fetched asynchronously and raises an event when replaced.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IContextItemWithDataObjectSource : IContextItem
    {
        bool SourceValid { get; }
        void InitializeDataObjectSource(CoreDataObjectReference coreDataObjectReference);
        Task<ICoreDataObject> GetSourceAsync();
        event EventHandler SourceReplaced;
    }
}
