/*
 * Internal lifecycle hooks for a data handler, matching ICoreDataObject's own: after refresh,
 * before and after saving the object or an editable copy, and after deletion.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.Handler
{
    public interface ICoreDataHandler
    {

        internal void OnRefreshed();

        internal Task OnBeforeSaveAsync();

        internal Task OnAfterSaveAsync();

        internal Task OnBeforeSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject);

        internal Task OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject);

        internal Task OnAfterDeleteAsync();
    }
}
