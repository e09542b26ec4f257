/*
 * Progress for one saving handler: Start takes the handler and the cancellation source, and Finish
 * ends it.
 */
using System.Threading;
using DorvaLin.Core.Framework.Data.Saver.Handler;

namespace DorvaLin.Core.Framework.Data.Saver.Progress
{
    public interface IDataObjectSavingProgress
    {
        void Start(IDataObjectSavingHandler savingHandler, CancellationTokenSource cancellationTokenSource);
        void Finish();
    }
}
