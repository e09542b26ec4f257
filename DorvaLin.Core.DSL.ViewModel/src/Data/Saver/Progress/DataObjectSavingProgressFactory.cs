/*
 * Chooses how saving progress is shown: either a popup progress built through the app construct
 * factory, or a silent background progress.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using DorvaLin.Core.Framework.Data.Saver.Progress;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Progress
{
    public class DataObjectSavingProgressFactory : IDataObjectSavingProgressFactory
    {
        private readonly IAppConstructFactory _appConstructFactory;

        public DataObjectSavingProgressFactory(IAppConstructFactory appConstructFactory)
        {
            _appConstructFactory = appConstructFactory;
        }

        public IDataObjectSavingProgress CreateProgress(IDataObjectSavingHandler savingHandler, bool interactive)
        {
            // Both conditions must hold. A non-interactive save, or a handler whose
            // VisualizeSavingProgress is false, falls through to a new background progress.
            if (interactive && savingHandler.VisualizeSavingProgress)
                return _appConstructFactory.Create<IDataObjectSavingProgress, InteractiveDataObjectSavingProgress>();

            return new BackgroundDataObjectSavingProgress();
        }
    }
}
