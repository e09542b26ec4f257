/*
 * Declares paged mass data with a settable page size and next-page loading. A page loading state
 * event carries a bool.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IMassDataContextItemWithPaging : IMassDataContextItem
    {
        int PageSize { get; set; }

        event EventHandler<bool> PageLoadingStateChanged;

        Task LoadNextPageAsync();
    }
}
