/*
 * Internal window contract that extends IManipulableWindow with the display class, overflow
 * commands, navigation, and showing popups, notifications, radial menus and banners. It also
 * purges frames by a main-form condition, reloads the current tab and takes an unload notice. Only
 * showing a popup and reloading are awaitable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.Framework.Layout
{
	internal interface IManageableWindow : IManipulableWindow
	{
		DisplayClass DisplayClass { get; }
		IEnumerable<ICommandItem> OverflowCommands { get; }

		void Navigate(NavigationRequest navigationRequest);

		Task ShowPopupAsync(PopupViewModel popupViewModel);
		void ShowNotification(NotificationViewModel notificationViewModel);
		void ShowRadialMenu(RadialMenuViewModel radialMenuViewModel);
		void ShowBanner(BannerViewModel bannerViewModel);

		void PurgeFrames(System.Func<IFormViewModel, bool> mainFormPurgeCondition);

		Task ReloadCurrentTabAsync();

		void OnUnload();
	}
}
