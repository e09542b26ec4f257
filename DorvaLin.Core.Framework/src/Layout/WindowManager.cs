/*
 * Fronts a single application window. Setup builds the window through the factory, and
 * InitializeWindowHost attaches the platform host. Navigation, popups, notifications and banners
 * go to the window and are dropped when no window is set up, while dialogs go to the injected
 * dialog manager. Pages go to the host. Reset unloads and forgets the window, and Close also
 * closes the host first.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.Framework.Layout
{
    internal class WindowManager : IWindowManager, IDialogManager, IHostedWindowManager
    {
        private readonly IAppConstructFactory _appConstructFactory;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IDialogManager _dialogManager;

        public IWindow Window => _window;
        /// <summary>
        /// Reads the window without a null check, so Setup must have run first.
        /// </summary>
        public DisplayClass CurrentDisplayClass => _window.DisplayClass;

        private IWindowHost _windowHost;
        private IManageableWindow _window;

        public WindowManager(
            IAppConstructFactory appConstructFactory,
            ICrossDispatcher crossDispatcher,
            IDialogManager dialogManager
        )
        {
            _appConstructFactory = appConstructFactory;
            _crossDispatcher = crossDispatcher;
            _dialogManager = dialogManager;
        }
        public IHostedWindowManager InitializeWindowHost(IWindowHost windowHost)
        {
            _windowHost = windowHost;
            // Returns itself so the caller keeps working through the hosted interface.
            return this;
        }

        public IWindow Setup(WindowParameters windowParameters)
        {
            // Builds the concrete Window type through the factory and exposes it as
            // IManageableWindow, replacing any window stored earlier.
            _window = _appConstructFactory.Create<IManageableWindow, Window, WindowParameters>(windowParameters);
            return _window;
        }
        public void Reset()
        {
            _window?.OnUnload();
            _window = null;
        }
        public void Close()
        {
            // Without a host (before InitializeWindowHost) the window is only unloaded.
            _windowHost?.Close();
            Reset();
        }
        public void Navigate(NavigationRequest navigationRequest)
        {
            // Null requests are ignored.
            if (navigationRequest != null)
            {
                _window?.Navigate(navigationRequest);
            }
        }
        public void NavigateBack()
        {
            _window?.NavigateBackCommand.Execute(null);
        }
        public void NavigateToHome()
        {
            _window?.NavigateHomeCommand.Execute(null);
        }
        public void Purge(System.Func<IFormViewModel, bool> mainFormPurgeCondition)
        {
            _window?.PurgeFrames(mainFormPurgeCondition);
        }


        public void ShowPopup(PopupViewModel popupViewModel)
        {
            // Fire-and-forget: the caller returns at once and is not told when the popup is shown
            // or if it fails.
            _crossDispatcher.ExecuteAndForget(() => ShowPopupAsync(popupViewModel));
        }

        public void ShowNotification(NotificationViewModel notificationViewModel)
        {
            _window?.ShowNotification(notificationViewModel);
        }

        internal async Task ShowPopupAsync(PopupViewModel popupViewModel)
        {
            if (_window != null)
            {
                await _window.ShowPopupAsync(popupViewModel);
            }
        }

        public void ShowDialog(string title, string text)
        {
            _dialogManager.ShowDialog(title, text);
        }

        public Task ShowDialogAsync(string title, string text)
        {
            return _dialogManager.ShowDialogAsync(title, text);
        }

        public void ShowDialog(DialogViewModel dialogViewModel)
        {
            _dialogManager.ShowDialog(dialogViewModel);
        }

        public Task<DialogResult> ShowDialogAsync(DialogViewModel dialogViewModel)
        {
            return _dialogManager.ShowDialogAsync(dialogViewModel);
        }

        public void ShowRadialMenu(RadialMenuViewModel radialMenuViewModel)
        {
            // Unlike the other window calls, this one has no null check and needs a window from
            // Setup.
            _window.ShowRadialMenu(radialMenuViewModel);
        }

        public void ShowBanner(BannerViewModel bannerViewModel)
        {
            _window?.ShowBanner(bannerViewModel);
        }

        public void ShowPage(ICrossPage page)
        {
            _windowHost?.ShowPage(page);
        }
        public async Task<T> ShowModalPageAsync<T>(ICrossPage<T> page)
        {
            // Without a host, returns default(T), such as null for reference types or 0 for int.
            return _windowHost != null ? await _windowHost.ShowModalPageAsync(page) : default(T);
        }

        public async Task ReloadAsync()
        {
            if (_window != null)
            {
                // Reloads only the current tab, not the whole window.
                await _window.ReloadCurrentTabAsync();
            }
        }

    }
}
