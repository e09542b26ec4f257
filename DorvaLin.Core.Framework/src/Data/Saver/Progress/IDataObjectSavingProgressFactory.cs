/*
 * Creates the progress for a saving handler, given whether the save is interactive.
 */
using DorvaLin.Core.Framework.Data.Saver.Handler;

namespace DorvaLin.Core.Framework.Data.Saver.Progress
{
    public interface IDataObjectSavingProgressFactory
    {
        IDataObjectSavingProgress CreateProgress(IDataObjectSavingHandler savingHandler, bool interactive);
    }
}
