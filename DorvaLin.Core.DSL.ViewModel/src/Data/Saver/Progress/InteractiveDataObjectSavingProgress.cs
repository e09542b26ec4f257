/*
 * Shows a progress popup for the length of a save. Start builds and shows a popup captioned by the
 * handler, and Finish closes it. The popup lives in a field between the two calls, so Finish only
 * closes something after Start has run.
 */
using System.Threading;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using DorvaLin.Core.Framework.Data.Saver.Progress;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Progress
{
    public class InteractiveDataObjectSavingProgress : IDataObjectSavingProgress
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private ProgressPopup _progressPopup;

        public InteractiveDataObjectSavingProgress(IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
        }

        public void Start(IDataObjectSavingHandler savingHandler, CancellationTokenSource cancellationTokenSource)
        {
            var popupBuilder = ProgressPopupBuilder.CreateWithCaption(savingHandler.ProgressCaption);

            // Only cancelable handlers get a cancel action, and that action cancels the caller's
            // token source.
            if (savingHandler.Cancelable)
                popupBuilder.MakeCancelable(cancellationTokenSource.Cancel);

            _progressPopup = popupBuilder.Build(_popupViewModelFactory, _windowManager);
            _progressPopup.Show();
        }

        public void Finish()
        {
            _progressPopup?.Close();
            // Clearing the field turns a repeated Finish into a no-op through the null-conditional
            // Close.
            _progressPopup = null;
        }
    }
}
