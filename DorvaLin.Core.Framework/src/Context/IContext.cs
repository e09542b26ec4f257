/*
 * Declares a context as an enumerable of context items keyed by name. Items can be looked up by
 * name, by type, as the primary item, or by name falling back to the primary item. It also reports
 * which item names are not yet satisfied. Loading runs through an initial load, change checks,
 * reload, abort and unload, with progress reported by a tracker. The TryGet methods return success
 * as a bool and the item through an out parameter.
 */
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Context.Item;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Context
{
    public interface IContext : IEnumerable<KeyValuePair<string, IContextItem>>
    {
        bool TryGetPrimaryName(out string primaryContextItemName);
        bool TryGetPrimary<TContextItem>(out TContextItem primaryContextItem) where TContextItem : class, IContextItem;
        bool Any { get; }
        IEnumerable<string> UnsatisfiedContextItemNames { get; }
        bool TryGet<TContextItem>(string contextItemName, out TContextItem contextItem) where TContextItem : class, IContextItem;
        bool TryGetItemOrPrimary<TContextItem>(string contextItemName, out TContextItem contextItem) where TContextItem : class, IContextItem;
        IEnumerable<T> GetContextItemsOfType<T>() where T : class, IContextItem;
        IEnumerable<KeyValuePair<string, T>> GetContextItemsWithNamesOfType<T>() where T : class, IContextItem;
        Task LoadInitialAsync();
        Task CheckForChangesAsync();
        Task ReloadAsync();
        void AbortLoading();
        IProgressTracker ProgressTracker { get; }
        void OnUnload();
    }
}
