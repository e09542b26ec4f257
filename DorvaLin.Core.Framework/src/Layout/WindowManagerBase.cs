/*
 * Holds one window model and leaves the platform view to subclasses. Initialize creates the window
 * through the app construct factory and asks the subclass to build its view. The view then reports
 * back through NotifyWindowViewInitialized with the screen width, which initializes the window and
 * signals that the main app has started. Close reverses this: logout is signalled first, then the
 * window is unloaded and dropped before the subclass closes its view. Dialog calls go to the
 * dialog manager and do not touch the window.
 */
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Lifecycle;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.RadialMenu;


namespace DorvaLin.Core.Framework.Layout
{
    public abstract class WindowManagerBase : IWindowManager
    {
        private readonly IAppConstructFactory _appConstructFactory;
        private readonly IApplicationLifecycleService _applicationLifecycleService;
        private readonly ITaskExecutor _taskExecutor;
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// Null before Initialize and after Close; navigation, notification, popup, purge and
        /// screen-width calls do nothing while it is null.
        /// </summary>
        private IManageableWindow _window;
        public IWindow Window => _window;
        public DisplayClass CurrentDisplayClass => _window.DisplayClass;

        protected WindowManagerBase(IAppConstructFactory appConstructFactory,
                                    IApplicationLifecycleService applicationLifecycleService,
                                    ITaskExecutor taskExecutor,
                                    IDialogManager dialogManager)
        {
            _appConstructFactory = appConstructFactory;
            _applicationLifecycleService = applicationLifecycleService;
            _taskExecutor = taskExecutor;
            _dialogManager = dialogManager;
        }

        public void Initialize()
        {
            _window = CreateWindow();

            InitializeWindowView(_window);
        }

        public void Close()
        {
            // Logout is signalled while the window still exists, before it is unloaded.
            _applicationLifecycleService.OnLogout();

            _window?.OnUnload();

            _window = null;

            CloseWindowView();
        }

        private IManageableWindow CreateWindow()
        {
            return _appConstructFactory.Create<IManageableWindow>(typeof(Window));
        }
        
        protected abstract void InitializeWindowView(IWindow window);
        protected abstract void CloseWindowView();

        public void NotifyWindowViewInitialized(int screenWidth)
        {
            // App start is signalled even if no window exists at that point.
            _window?.Initialize(screenWidth);
            _applicationLifecycleService.OnAppMainStarted();
        }

        public void NotifyScreenWidthChanged(int screenWidth)
        {
            _window?.SetScreenWidth(screenWidth);
        }

        public void Navigate(NavigationRequest navigationRequest)
        {
            // A null request is ignored.
            if (navigationRequest == null)
            {
                return;
            }

            _window?.Navigate(navigationRequest);
        }

        public void Purge(Func<IFormViewModel, bool> mainFormPurgeCondition)
        {
            _window?.PurgeFrames(mainFormPurgeCondition);
        }

        public void ShowPopup(PopupViewModel popupViewModel)
        {
            // Hands the popup to the task executor without waiting, so this call returns before
            // the popup is shown.
            _taskExecutor.Forget(() => ShowPopupAsync(popupViewModel));
        }

        public void ShowNotification(NotificationViewModel notificationViewModel)
        {
            _window?.ShowNotification(notificationViewModel);
        }

        internal async Task ShowPopupAsync(PopupViewModel popupViewModel)
        {
            // Checked when the task runs, so a window closed in the meantime is skipped.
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
            _window.ShowRadialMenu(radialMenuViewModel);
        }
    }
}
