/*
 * Describes a window. It is initialized and resized through commands carrying a CrossSize and
 * raises Initialized. It holds an observable tab collection with the current tab and commands to
 * add, switch and close tabs. It exposes back and home navigation, navigation-bar size and color,
 * a title with an optional right icon, side buttons, and the current popup, notification, radial
 * menu and banner view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Layout.NavigationBar;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.Framework.Layout
{
	public interface IWindow
	{
		ICommand<CrossSize> InitializeCommand { get;  }
		ICommand<CrossSize> SetSizeCommand { get;  }
		event EventHandler Initialized;
		bool IsInitialized { get; }

		ObservableCollection<ITab> Tabs { get; }
		ITab CurrentTab { get; }
		bool CanAddTab { get; }
		ICommandItem AddTabCommandItem { get;  }
		/// <summary>
		/// Typed with ITab, unlike the plain ICommand members, so these commands carry the tab they
		/// act on.
		/// </summary>
		SimpleCommand<ITab> SwitchToTabCommand { get;  }
		SimpleCommand<ITab> CloseTabCommand { get;  }

		bool TabsVisible { get; }

		bool CanNavigateBack { get; }
		ICommand NavigateBackCommand { get; }
		bool CanNavigateToHome { get; }
		ICommand NavigateHomeCommand { get; }

		CrossDimension NavigationBarHeight { get; }
		Color NavigationBarBackgroundColor { get; }

		bool TitleVisible { get; }
		string Title { get; }
		string TitleRightIcon { get; }
		bool TitleRightIconVisible { get; }
		ICommand TitleTapCommand { get; }

		IReadOnlyList<INavigationBarButton> LeftSideCommands { get; }
		IReadOnlyList<INavigationBarButton> RightSideCommands { get; }

		PopupViewModel Popup { get; }

		/// <summary>
		/// A separate flag beside the Popup property above.
		/// </summary>
		bool HasPopup { get; }

		NotificationViewModel Notification { get; }

		RadialMenuViewModel RadialMenu { get; }
	
		BannerViewModel Banner { get; }
	}
}
