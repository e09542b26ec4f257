/*
 * Keeps a chain of nested popups in which each host holds at most one direct popup. Showing a
 * popup while one is already open passes it down to that popup, which is itself a host, so the new
 * popup lands at the deepest level. Showing and close handling run through the main-thread
 * dispatcher. The host clears its slot when its popup raises OnClosed and reports both events to
 * subclasses through the abstract hooks.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Threading;

namespace DorvaLin.Core.Framework.Layout.Popup
{
    public abstract class PopupHost : BaseViewModel
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private PopupViewModel _popup;
        public PopupViewModel Popup
        {
            get { return _popup; }
            private set
            {
                _popup = value;
                OnPropertyChanged(nameof(Popup));
            }
        }
        public bool HasPopup => _popup != null;

        protected PopupHost(IMainThreadDispatcher mainThreadDispatcher)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        protected internal void ShowPopup(PopupViewModel popupViewModel)
        {
            _mainThreadDispatcher.Invoke(() =>
            {
                if (_popup != null)
                {
                    // Recurses down the chain until it reaches the deepest open popup.
                    _popup.ShowPopup(popupViewModel);
                }
                else
                {
                    ShowTopLevelPopup(popupViewModel);
                }
                // Runs at every level the request passed through, so each ancestor learns that a
                // popup of this style was shown.
                OnChildPopupShown(popupViewModel.Style);
            });
        }

        private void ShowTopLevelPopup(PopupViewModel popupViewModel)
        {
            // This handler is the only place the slot is cleared, so a popup stays in Popup until
            // it reports closing.
            popupViewModel.OnClosed += PopupClosed;
            Popup = popupViewModel;
        }

        private void PopupClosed(PopupViewModel popupViewModel)
        {
            // Detaching here runs this host's cleanup once per popup it showed, and only the
            // direct host gets OnChildPopupClosed.
            popupViewModel.OnClosed -= PopupClosed;

            _mainThreadDispatcher.Invoke(() =>
            {
                Popup = null;
                OnChildPopupClosed(popupViewModel.Style);
            });
        }
        protected void UpdatePopupLayout(LayoutInfo layoutInfo)
        {
            // A child popup's SetLayoutInfo calls back into this method, so one call passes the
            // layout down the whole chain.
            _popup?.SetLayoutInfo(layoutInfo);
        }

        protected void CloseInnerPopups()
        {
            ClosePopupsInHost(this);
        }
        private void ClosePopupsInHost(PopupHost popupHost)
        {
            if (!popupHost.HasPopup)
            {
                return;
            }
            // Goes depth-first, so the innermost popup is closed first and each outer one closes
            // only after its children.
            ClosePopupsInHost(popupHost.Popup);
            popupHost.Popup.Close();
        }

        protected abstract void OnChildPopupShown(PopupStyle style);
        protected abstract void OnChildPopupClosed(PopupStyle style);
    }
}
