/*
 * Declares a handler for data object events and a delegate that asynchronously supplies a data
 * object, optionally with progress tracking.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Progress;

namespace DorvaLin.Core.Framework.Data
{
    public delegate void CoreDataObjectActionEventHandler(object sender, CoreDataObjectEventArgs eventArgs);

    public delegate Task<ICoreDataObject> CoreDataObjectAsyncProvider(IProgressTracker progressTracker = null);
}
