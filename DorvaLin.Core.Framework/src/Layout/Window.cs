/*
 * Acts as the application window's view model: it holds the tabs, the current tab, the navigation
 * bar state read from that tab, and the popups, notifications, radial menus and banners shown over
 * it. Sizes arrive through InitializeCommand and SetSizeCommand and are written into one shared
 * LayoutInfo. LayoutInfo derives the display class from the width, and that LayoutInfo is handed
 * to tabs and popups on every layout and navigation. Navigation requests go to the current tab, or
 * to a newly created and selected tab. After each navigation or tab change,
 * OnCurrentTabStateChanged re-raises every navigation bar property and refreshes the buttons.
 * Notification, radial menu and banner changes are marshalled through the main thread dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.History;
using DorvaLin.Core.Framework.Layout.NavigationBar;
using DorvaLin.Core.Framework.Layout.NavigationBar.Commands;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;
using NavigationBarButton = DorvaLin.Core.Framework.Layout.NavigationBar.NavigationBarButton;

namespace DorvaLin.Core.Framework.Layout
{
	/// <summary>
	/// The application window: its tabs, the navigation bar over the current tab, and the popups,
	/// notifications, radial menus and banners shown on top. Navigation goes to the current tab,
	/// or to a new tab when the request asks for one or no tab exists yet.
	/// </summary>
	internal class Window : PopupHost, IManageableWindow, IParentWindow
	{
		/// <summary>
		/// Passed to the base host and to every new Tab, and used to move notification, radial menu
		/// and banner changes onto the main thread.
		/// </summary>
		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly ILayoutModifierService _layoutModifierService;
		private readonly IHistoryManipulatorFactory _historyManipulatorFactory;
		/// <summary>
		/// Shared layout state: Initialize and SetSize write ScreenWidth, DisplayClass is derived
		/// from it, and the same instance goes to tabs and popups.
		/// </summary>
		private readonly LayoutInfo _layoutInfo = new LayoutInfo();
		/// <summary>
		/// Filled once in the constructor in this order: back, home, then any extra commands.
		/// Refreshed on every current-tab change and unloaded with the window.
		/// </summary>
		private readonly List<INavigationBarButton> _leftSideCommands = new List<INavigationBarButton>();
		private readonly List<INavigationBarButton> _rightSideCommands = new List<INavigationBarButton>();
		/// <summary>
		/// Backing field; the setter keeps the PropertyChanged subscription on the current tab
		/// only.
		/// </summary>
		private ITab _currentTab;
		private NotificationViewModel _notification;
		private RadialMenuViewModel _radialMenu;
		private BannerViewModel _banner;

		public Window(
			IMainThreadDispatcher mainThreadDispatcher,
			ILayoutModifierService layoutModifierService,
			IHistoryManipulatorFactory historyManipulatorFactory,
			IAppConstructFactory appConstructFactory,
			WindowParameters windowParameters)
			: base(mainThreadDispatcher)
		{
			_mainThreadDispatcher = mainThreadDispatcher;
			_layoutModifierService = layoutModifierService;
			_historyManipulatorFactory = historyManipulatorFactory;

			InitializeCommand = new SimpleCommand<CrossSize>(Initialize);
			SetSizeCommand = new SimpleCommand<CrossSize>(SetSize);
			SwitchToTabCommand = new SimpleCommand<ITab>(SwitchToTab);
			CloseTabCommand = new SimpleCommand<ITab>(CloseTab);
			NavigateBackCommand = new SimpleCommand(NavigateBack);
			NavigateHomeCommand = new SimpleCommand(NavigateToHome);
			// The tap is forwarded to the current tab's header; the null-conditional chain makes
			// it a no-op when there is no tab, header or command.
			TitleTapCommand = new SimpleCommand(() => CurrentTab?.MainFormHeaderContent?.TitleTapCommand?.Execute(null));

			// Built through the app construct factory with this window as the handler's
			// IManageableWindow argument; unavailable buttons are hidden.
			_leftSideCommands.Add(CreateNavigationBarButton<NavigateBackCommandHandler>(appConstructFactory));
			_leftSideCommands.Add(CreateNavigationBarButton<NavigateToHomeCommandHandler>(appConstructFactory));
			// A null WindowParameters or null ExtraHomeCommands adds no extra buttons. Extra
			// handlers are wrapped directly, without the factory.
			foreach (var extraHomeCommand in windowParameters?.ExtraHomeCommands ?? Array.Empty<NavigationBarCommandHandlerBase>())
			{
				_leftSideCommands.Add(new NavigationBarButton(extraHomeCommand, NavigationBarButton.NotAvailableBehaviour.Hide));
			}

			_rightSideCommands.Add(CreateNavigationBarButton<ShowConnectionStatusCommandHandler>(appConstructFactory));
			_rightSideCommands.Add(CreateNavigationBarButton<ShowOverflowMenuCommandHandler>(appConstructFactory));
		}

		#region Initialization and size

		public ICommand<CrossSize> InitializeCommand { get; }

		public ICommand<CrossSize> SetSizeCommand { get; }

		public event EventHandler Initialized;

		public bool IsInitialized { get; private set; }

		public DisplayClass DisplayClass => _layoutInfo.DisplayClass;

		/// <summary>
		/// Runs once; later calls only set the size.
		/// </summary>
		private void Initialize(CrossSize size)
		{
			// Repeated initialization behaves like a resize, so display class changes are still
			// detected.
			if (IsInitialized)
			{
				SetSize(size);
				return;
			}

			// The first width is stored without comparing display classes, so OnDisplayClassChange
			// and the frame callbacks do not run for the initial size.
			_layoutInfo.ScreenWidth = (int) size.Width;
			IsInitialized = true;
			OnPropertyChanged(nameof(IsInitialized));
			// Raised after IsInitialized is set, so handlers already see the window as
			// initialized.
			Initialized?.Invoke(this, EventArgs.Empty);
			LayoutIfNeeded();
		}

		private void SetSize(CrossSize size)
		{
			// Captured before the width changes because DisplayClass is derived from ScreenWidth.
			// Only a width that maps to another class takes the branch below.
			var previousDisplayClass = _layoutInfo.DisplayClass;
			_layoutInfo.ScreenWidth = (int) size.Width;

			if (previousDisplayClass != _layoutInfo.DisplayClass)
			{
				_layoutModifierService.OnDisplayClassChange(this, _layoutInfo, previousDisplayClass);
				// Frames in every manipulable tab are told, hidden tabs included, so a tab shown
				// later already reflects the new class.
				foreach (var tab in ManipulableTabs)
				{
					tab.History.ApplyOnFrames(frame => frame.DisplayClassChanged(previousDisplayClass, _layoutInfo.DisplayClass));
				}
				OnPropertyChanged(nameof(DisplayClass));
			}

			// Layout runs on every resize, even when the display class stays the same.
			LayoutIfNeeded();
		}

		private void LayoutIfNeeded()
		{
			// Only the current tab is laid out here. SwitchToTab and CloseTab lay out a tab when
			// it becomes current.
			CurrentTab?.LayoutIfNeeded(_layoutInfo);
			UpdatePopupLayout(_layoutInfo);
		}

		#endregion

		#region Tabs

		public ObservableCollection<ITab> Tabs { get; } = new ObservableCollection<ITab>();

		/// <summary>
		/// Tabs that do not implement IManipulableTab are skipped.
		/// </summary>
		public IEnumerable<IManipulableTab> ManipulableTabs => Tabs.OfType<IManipulableTab>();

		public ITab CurrentTab
		{
			get { return _currentTab; }
			private set
			{
				// Selecting the same tab again skips the hide, the resubscription and all
				// notifications.
				if (_currentTab == value)
				{
					return;
				}

				if (_currentTab != null)
				{
					// The old tab is unsubscribed before OnHidden, so anything it raises while
					// hiding does not refresh the window.
					_currentTab.PropertyChanged -= OnCurrentTabPropertyChanged;
					_currentTab.OnHidden();
				}

				_currentTab = value;

				if (_currentTab != null)
				{
					// Any property change on the current tab re-raises all navigation bar
					// properties through OnCurrentTabPropertyChanged.
					_currentTab.PropertyChanged += OnCurrentTabPropertyChanged;
				}

				// Tab states are updated first, so the selection flags are right when CurrentTab
				// and its derived properties are announced.
				UpdateTabStates();
				OnPropertyChanged(nameof(CurrentTab));
				OnCurrentTabStateChanged();
			}
		}

		/// <summary>
		/// Tabs are opened by navigation only, so there is no add-tab item.
		/// </summary>
		public bool CanAddTab => false;

		public ICommandItem AddTabCommandItem => null;

		public SimpleCommand<ITab> SwitchToTabCommand { get; }

		public SimpleCommand<ITab> CloseTabCommand { get; }

		/// <summary>
		/// The tab strip appears only from two tabs on; CreateTab and CloseTab raise this change.
		/// </summary>
		public bool TabsVisible => Tabs.Count > 1;

		private Tab CreateTab()
		{
			// The window passes itself to the tab along with the shared services.
			var tab = new Tab(_mainThreadDispatcher, _layoutModifierService, _historyManipulatorFactory, this);
			// The lambdas capture this tab, so selecting or closing from the tab's own UI goes
			// through the same guards as the window commands.
			tab.SelectTabCommand = new SimpleCommand(() => SwitchToTab(tab));
			tab.CloseTabCommand = new SimpleCommand(() => CloseTab(tab));
			// Appended at the end; CreateTab does not select the tab, so callers set CurrentTab
			// themselves.
			Tabs.Add(tab);
			OnPropertyChanged(nameof(TabsVisible));
			return tab;
		}

		private void SwitchToTab(ITab tab)
		{
			// Null tabs, tabs not in the collection and the current tab are ignored.
			if (tab == null || !Tabs.Contains(tab) || tab == CurrentTab)
			{
				return;
			}

			// The setter hides the old tab. The new one is then laid out with the current
			// LayoutInfo, because resizes only lay out the current tab.
			CurrentTab = tab;
			tab.LayoutIfNeeded(_layoutInfo);
			tab.OnShownAgain();
		}

		/// <summary>
		/// The last tab cannot be closed; closing the current tab selects the one before it.
		/// </summary>
		private void CloseTab(ITab tab)
		{
			// Nothing is closed while fewer than two tabs exist, so at least one tab always
			// remains.
			if (tab == null || Tabs.Count < 2)
			{
				return;
			}

			var index = Tabs.IndexOf(tab);
			if (index < 0)
			{
				return;
			}

			Tabs.RemoveAt(index);
			OnPropertyChanged(nameof(TabsVisible));

			if (tab == CurrentTab)
			{
				// Example: in [A, B, C], closing current B (index 1) leaves [A, C] and selects
				// Tabs[0] = A. Closing current A (index 0) leaves [B, C], and Max(0, -1) = 0
				// selects B, the tab after it.
				CurrentTab = Tabs[Math.Max(0, index - 1)];
				CurrentTab.LayoutIfNeeded(_layoutInfo);
				CurrentTab.OnShownAgain();
			}
			else
			{
				// CurrentTab does not change here, so its setter would not run; this call updates
				// the close flags, because the count has dropped.
				UpdateTabStates();
			}

			// The tab is unloaded only after it has been removed and a replacement selected.
			tab.OnUnload();
		}

		private void UpdateTabStates()
		{
			// With one tab left, no tab reports that it can be closed.
			var canClose = Tabs.Count > 1;
			foreach (var tab in Tabs.OfType<IManageableTab>())
			{
				tab.UpdateState(tab == _currentTab, canClose);
			}
		}

		/// <summary>
		/// Any property name, or a null one, triggers the full refresh.
		/// </summary>
		private void OnCurrentTabPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
		{
			OnCurrentTabStateChanged();
		}

		private void OnCurrentTabStateChanged()
		{
			OnPropertyChanged(nameof(CanNavigateBack));
			OnPropertyChanged(nameof(CanNavigateToHome));
			OnPropertyChanged(nameof(NavigationBarBackgroundColor));
			OnPropertyChanged(nameof(TitleVisible));
			OnPropertyChanged(nameof(Title));
			OnPropertyChanged(nameof(TitleRightIcon));
			OnPropertyChanged(nameof(TitleRightIconVisible));
			OnPropertyChanged(nameof(OverflowCommands));

			// Each button re-reads its state, because the buttons' handlers act on the current
			// tab.
			foreach (var button in _leftSideCommands.Concat(_rightSideCommands))
			{
				RefreshButton(button);
			}
		}

		/// <summary>
		/// Does nothing without a current tab.
		/// </summary>
		public async Task ReloadCurrentTabAsync()
		{
			if (CurrentTab != null)
			{
				await CurrentTab.ReloadAsync();
			}
		}

		#endregion

		#region Navigation

		/// <summary>
		/// False without a current tab, which also guards NavigateBack against a null tab.
		/// </summary>
		public bool CanNavigateBack => CurrentTab?.CanNavigateBack ?? false;

		public ICommand NavigateBackCommand { get; }

		public bool CanNavigateToHome => CurrentTab?.CanNavigateToHome ?? false;

		public ICommand NavigateHomeCommand { get; }

		public void Navigate(NavigationRequest navigationRequest)
		{
			if (navigationRequest == null)
			{
				return;
			}

			var tab = CurrentTab;
			// A new tab is created and selected when the request asks for one or no tab exists
			// yet; selecting it hides the previous tab.
			if (tab == null || navigationRequest.Flags.HasFlag(NavigationFlags.OpenInNewTab))
			{
				tab = CreateTab();
				CurrentTab = tab;
			}

			tab.Navigate(navigationRequest, _layoutInfo);
			// Raised explicitly after navigating, whether or not the tab raised PropertyChanged.
			OnCurrentTabStateChanged();
		}

		/// <summary>
		/// Back first closes the innermost popup; without a popup it goes back in the current tab.
		/// </summary>
		private void NavigateBack()
		{
			// Back is used to close popups before it touches the tab history.
			if (HasPopup)
			{
				ClosePopupChain();
				return;
			}

			// Also covers the case with no current tab, since CanNavigateBack is then false.
			if (!CanNavigateBack)
			{
				return;
			}

			CurrentTab.NavigateBack(_layoutInfo);
			OnCurrentTabStateChanged();
		}

		private void NavigateToHome()
		{
			if (!CanNavigateToHome)
			{
				return;
			}

			CurrentTab.NavigateToHome(_layoutInfo);
			OnCurrentTabStateChanged();
		}

		public void PurgeFrames(Func<IFormViewModel, bool> mainFormPurgeCondition)
		{
			// ToList takes a snapshot, so the loop is unaffected if the collection changes during
			// a purge.
			foreach (var tab in Tabs.OfType<IManageableTab>().ToList())
			{
				tab.PurgeFrames(mainFormPurgeCondition, _layoutInfo);
			}

			OnCurrentTabStateChanged();
		}

		#endregion

		#region Navigation bar

		public CrossDimension NavigationBarHeight => Dimensions.NavigationBarHeight;

		/// <summary>
		/// Falls back to the default Color when there is no current tab.
		/// </summary>
		public Color NavigationBarBackgroundColor => CurrentTab?.AppColor ?? default(Color);

		public bool TitleVisible => !string.IsNullOrEmpty(Title);

		/// <summary>
		/// The header title wins; when it is null, the tab's app name is shown, and with no tab the
		/// result is null.
		/// </summary>
		public string Title => CurrentTab?.MainFormHeaderContent?.Title ?? CurrentTab?.AppName;

		public string TitleRightIcon => CurrentTab?.MainFormHeaderContent?.TitleRightIcon;

		public bool TitleRightIconVisible => CurrentTab?.MainFormHeaderContent?.TitleRightIconVisible ?? false;

		public ICommand TitleTapCommand { get; }

		public IReadOnlyList<INavigationBarButton> LeftSideCommands => _leftSideCommands;

		public IReadOnlyList<INavigationBarButton> RightSideCommands => _rightSideCommands;

		/// <summary>
		/// Empty, not null, when there is no tab or header.
		/// </summary>
		public IEnumerable<ICommandItem> OverflowCommands =>
			CurrentTab?.MainFormHeaderContent?.OverflowItems ?? Enumerable.Empty<ICommandItem>();

		private INavigationBarButton CreateNavigationBarButton<THandler>(IAppConstructFactory appConstructFactory)
			where THandler : NavigationBarCommandHandlerBase
		{
			// The factory creates THandler as a NavigationBarCommandHandlerBase, passing this
			// window as its IManageableWindow argument.
			var commandHandler = appConstructFactory.Create<NavigationBarCommandHandlerBase, THandler, IManageableWindow>(this);
			return new NavigationBarButton(commandHandler, NavigationBarButton.NotAvailableBehaviour.Hide);
		}

		/// <summary>
		/// Only concrete NavigationBarButton instances are refreshed; other implementations are
		/// skipped.
		/// </summary>
		private static void RefreshButton(INavigationBarButton button)
		{
			(button as NavigationBarButton)?.RefreshState();
		}

		#endregion

		#region Popups, notifications, radial menus and banners

		/// <summary>
		/// Completes when the popup is closed.
		/// </summary>
		public async Task ShowPopupAsync(PopupViewModel popupViewModel)
		{
			// Completed on close. TrySetResult keeps a repeated OnClosed from throwing.
			var closed = new TaskCompletionSource<bool>();
			// Subscribed before the popup is shown or loaded, so a close that happens during Load
			// still completes the task.
			popupViewModel.OnClosed += popup => closed.TrySetResult(true);

			// The popup gets the layout before it is shown, so its first layout uses the current
			// display class.
			popupViewModel.SetLayoutInfo(_layoutInfo);
			ShowPopup(popupViewModel);
			await popupViewModel.Load();

			// Waits for the close only after Load has finished.
			await closed.Task;
		}

		private void ClosePopupChain()
		{
			CloseInnerPopups();
		}

		protected override void OnChildPopupShown(PopupStyle style)
		{
			// Only overlay popups hide the current tab; other styles leave it shown.
			if (style == PopupStyle.Overlay)
			{
				CurrentTab?.OnHidden();
			}
		}

		protected override void OnChildPopupClosed(PopupStyle style)
		{
			if (style == PopupStyle.Overlay)
			{
				CurrentTab?.OnShownAgain();
			}
		}

		public NotificationViewModel Notification
		{
			get { return _notification; }
			private set
			{
				// There is no equality check, so setting the same value still raises
				// PropertyChanged.
				_notification = value;
				OnPropertyChanged(nameof(Notification));
			}
		}

		/// <summary>
		/// A notification replaces the one shown before and hides itself after its duration; a tap
		/// runs its command and hides it at once.
		/// </summary>
		public void ShowNotification(NotificationViewModel notificationViewModel)
		{
			// The replaced notification gets OnHidden before the new one is configured.
			_mainThreadDispatcher.Invoke(() =>
			{
				Notification?.OnHidden();

				notificationViewModel.Position = NotificationPosition.Top;
				// Small displays use a full-screen-width notification; other classes wrap to the
				// content.
				notificationViewModel.Width = DisplayClass == DisplayClass.Small ? NotificationWidth.FullScreen : NotificationWidth.WrapContent;
				// A tap hides the notification first, then runs the tap command only if one is
				// given and it can execute.
				notificationViewModel.OnShown(tapCommand =>
				{
					HideNotification(notificationViewModel);
					if (tapCommand != null && tapCommand.CanExecute(null))
					{
						tapCommand.Execute(null);
					}
				});

				Notification = notificationViewModel;
			});

			// A hide timer starts for every notification shown, whether or not it is later
			// replaced.
			HideNotificationLaterAsync(notificationViewModel);
		}

		private async void HideNotificationLaterAsync(NotificationViewModel notificationViewModel)
		{
			// The delay covers the display time plus the animation.
			await Task.Delay(notificationViewModel.Duration + NotificationViewModel.AnimationDuration);
			_mainThreadDispatcher.Invoke(() => HideNotification(notificationViewModel));
		}

		private void HideNotification(NotificationViewModel notificationViewModel)
		{
			// The identity check keeps a timer that outlives its notification from hiding a newer
			// one. It also makes a tap followed by the timer hide only once.
			if (Notification != notificationViewModel)
			{
				return;
			}

			notificationViewModel.OnHidden();
			Notification = null;
		}

		public RadialMenuViewModel RadialMenu
		{
			get { return _radialMenu; }
			private set
			{
				_radialMenu = value;
				OnPropertyChanged(nameof(RadialMenu));
			}
		}

		/// <summary>
		/// A new menu closes the one shown before; a closed menu is taken off the window.
		/// </summary>
		public void ShowRadialMenu(RadialMenuViewModel radialMenuViewModel)
		{
			_mainThreadDispatcher.Invoke(() =>
			{
				// The previous menu is closed even when null is passed, so ShowRadialMenu(null)
				// only closes the current menu.
				RadialMenu?.Close();

				if (radialMenuViewModel == null)
				{
					return;
				}

				// Subscribed so the menu clears itself from the window when it closes.
				radialMenuViewModel.Closed += OnRadialMenuClosed;
				RadialMenu = radialMenuViewModel;
			});
		}

		private void OnRadialMenuClosed(RadialMenuViewModel radialMenuViewModel)
		{
			// Unsubscribed first, so each menu is handled once even if Closed fires again.
			radialMenuViewModel.Closed -= OnRadialMenuClosed;
			_mainThreadDispatcher.Invoke(() =>
			{
				// Cleared only if this menu is still shown; a menu that was already replaced is
				// just unloaded.
				if (RadialMenu == radialMenuViewModel)
				{
					RadialMenu = null;
				}

				radialMenuViewModel.OnUnload();
			});
		}

		public BannerViewModel Banner
		{
			get { return _banner; }
			private set
			{
				_banner = value;
				OnPropertyChanged(nameof(Banner));
			}
		}

		public void ShowBanner(BannerViewModel bannerViewModel)
		{
			_mainThreadDispatcher.Invoke(() => Banner = bannerViewModel);
		}

		#endregion

		public override void OnUnload()
		{
			// Popups and the radial menu are closed before the tabs are unloaded.
			CloseInnerPopups();
			RadialMenu?.Close();

			if (_currentTab != null)
			{
				// Unsubscribed so late changes from the unloading tab do not raise window
				// notifications.
				_currentTab.PropertyChanged -= OnCurrentTabPropertyChanged;
			}

			foreach (var tab in Tabs)
			{
				tab.OnUnload();
			}

			// The collection is cleared only after every tab has been unloaded.
			Tabs.Clear();

			// Buttons are unloaded only if they implement IBaseViewModel.
			foreach (var button in _leftSideCommands.Concat(_rightSideCommands))
			{
				(button as Common.Binding.IBaseViewModel)?.OnUnload();
			}

			// The base host is unloaded last.
			base.OnUnload();
		}
	}
}
