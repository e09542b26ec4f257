/*
 * Serves as a progress that does nothing on start or finish, so the save runs with no visible
 * indicator and the handler and token source are ignored.
 */
using System.Threading;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using DorvaLin.Core.Framework.Data.Saver.Progress;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Progress
{
    public class BackgroundDataObjectSavingProgress : IDataObjectSavingProgress
    {
        public void Start(IDataObjectSavingHandler savingHandler, CancellationTokenSource cancellationTokenSource)
        {
        }

        public void Finish()
        {
        }
    }
}
