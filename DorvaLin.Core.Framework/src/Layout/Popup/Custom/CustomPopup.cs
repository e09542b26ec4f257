/*
 * Base for popups that can be awaited: Show hands the view model to the window manager, and
 * ShowModalAsync shows it and then waits until SetModalResult supplies a result.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Layout.Popup.Custom
{
    public class CustomPopup : ICustomPopup
    {
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Created once per instance. Because TrySetResult is used, the first result wins, and any
        /// later call to ShowModalAsync gets that same result.
        /// </summary>
        private readonly TaskCompletionSource<ModalFormResult> _dismissTaskCompletionSource;

        private protected PopupViewModel PopupViewModel { get; set; }

        /// <summary>
        /// Leaves PopupViewModel unset, so the derived class must assign it before Show or Close is
        /// called.
        /// </summary>
        private protected CustomPopup(IWindowManager windowManager)
        {
            _windowManager = windowManager;
            _dismissTaskCompletionSource = new TaskCompletionSource<ModalFormResult>();
        }

        protected CustomPopup(IWindowManager windowManager, PopupViewModel popupViewModel) : this(windowManager)
        {
            PopupViewModel = popupViewModel;
        }

        public void Show()
        {
            _windowManager.ShowPopup(PopupViewModel);
        }

        public async Task<ModalFormResult> ShowModalAsync()
        {
            Show();

            return await _dismissTaskCompletionSource.Task;
        }

        protected internal void SetModalResult(ModalFormResult modalFormResult)
        {
            _dismissTaskCompletionSource.TrySetResult(modalFormResult);
        }

        public void Close()
        {
            PopupViewModel.Close();
        }
    }
}
