/*
 * Implements the refresh, save, editable-copy save and after-delete hooks of ICoreDataHandler as
 * no-ops, returning completed tasks for the async ones, so a handler that should do nothing can
 * derive from it.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data.Handler
{
    /// <summary>
    /// The explicit interface implementations keep these hooks off the public surface of derived
    /// classes.
    /// </summary>
    internal abstract class NullCoreDataHandlerBase : ICoreDataHandler
    {
        void ICoreDataHandler.OnRefreshed()
        {
        }



        Task ICoreDataHandler.OnBeforeSaveAsync()
        {
            return Task.CompletedTask;
        }



        Task ICoreDataHandler.OnAfterSaveAsync()
        {
            return Task.CompletedTask;
        }



        Task ICoreDataHandler.OnBeforeSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
        {
            return Task.CompletedTask;
        }



        Task ICoreDataHandler.OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
        {
            return Task.CompletedTask;
        }



        Task ICoreDataHandler.OnAfterDeleteAsync()
        {
            return Task.CompletedTask;
        }
    }
}
