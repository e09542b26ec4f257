/*
 * Wraps a custom popup together with the progress indicator view model shown inside it, so code
 * holding only the popup can still advance the displayed progress.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Custom;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup
{
    public class ProgressPopup : CustomPopup
    {
        private readonly ProgressIndicatorViewModel _progressIndicatorViewModel;

        public ProgressPopup(IWindowManager windowManager, PopupViewModel popupViewModel,
            ProgressIndicatorViewModel progressIndicatorViewModel)
            : base(windowManager, popupViewModel)
        {
            _progressIndicatorViewModel = progressIndicatorViewModel;
        }

        /// <summary>
        /// Forwards index and name straight to the indicator view model; no range check happens
        /// here.
        /// </summary>
        public void UpdateProgress(int itemIndex, string itemName)
        {
            _progressIndicatorViewModel.SetCurrentItem(itemIndex, itemName);
        }
    }
}
