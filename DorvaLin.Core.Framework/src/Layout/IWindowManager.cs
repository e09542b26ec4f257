using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.Framework.Layout
{
    /// <summary>
    /// Also an IDialogManager, so any window manager can show dialogs directly besides the
    /// navigation, popup and page calls below.
    /// </summary>
    public interface IWindowManager : IDialogManager
    {

        /// <summary>
        /// The current window contained by this instance.
        /// </summary>

        IWindow Window { get; }

        /// <summary>
        /// Initializes the given <paramref name="windowHost"/> to host the layout.
        /// </summary>

        IHostedWindowManager InitializeWindowHost(IWindowHost windowHost);

        /// <summary>
        /// The current display class.
        /// </summary>


        DisplayClass CurrentDisplayClass { get; }

        #region Navigation

        /// <summary>
        /// Navigates to the target form given the navigation request.
        /// </summary>
        /// <param name="navigationRequest">Contains the target form, the transition and optional parameters.</param>
        void Navigate(NavigationRequest navigationRequest);


        /// <summary>
        /// Navigates backwards: Opens the last child form (the parent form of the current form).
        /// </summary>
        void NavigateBack();


        /// <summary>
        /// Navigates the root form Home.
        /// </summary>
        void NavigateToHome();


        /// <summary>
        /// The predicate is called per form view model; forms for which it returns true are the
        /// ones purged.
        /// </summary>
        void Purge(System.Func<IFormViewModel, bool> purgedFormCondition);


        /// <summary>
        /// Closes the current window (on logout): the host ends what it shows with it, and the
        /// window is unloaded.
        /// </summary>
        void Close();

        #endregion

        #region Popups

        /// <summary>
        /// Show calls return void and cannot be awaited; use ShowModalPageAsync or ShowDialogAsync
        /// when a result is needed.
        /// </summary>
        void ShowPopup(PopupViewModel popupViewModel);

        #endregion

        #region Notifications

        void ShowNotification(NotificationViewModel notificationViewModel);

        #endregion

        #region RadialMenus

        void ShowRadialMenu(RadialMenuViewModel radialMenuViewModel);

        #endregion

        #region Banners

        void ShowBanner(BannerViewModel bannerViewModel);

        #endregion

        #region Pages

        /// <summary>
        /// Shows a page.
        /// </summary>
        /// <param name="page">The page as form that is to be displayed.</param>
        void ShowPage(ICrossPage page);


        /// <summary>
        /// Shows a modal page.
        /// </summary>
        /// <param name="page">The page as form that is to be displayed.</param>
        /// <returns>The modal result.</returns>
        Task<T> ShowModalPageAsync<T>(ICrossPage<T> page);

        #endregion


        /// <summary>
        /// Returns a Task; await it before relying on the reloaded layout.
        /// </summary>
        Task ReloadAsync();

    }
}
