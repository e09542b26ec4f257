/*
 * View model for one tab. It owns a history stack of frames and routes each navigation request.
 * Replace-source-form requests go to every frame. Requests the current frame can handle stay in
 * it; any other request pushes a new frame. Back and home navigation remove frames, then show the
 * new top frame. ShowCurrentFrame must run after the history changes, because it rebuilds the
 * property chain that copies the top frame's header, app id and progress tracker into the tab. The
 * layout modifier service is called around navigation and resolves the caption whenever AppId is
 * set.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.History;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Layout
{
	internal class Tab : BaseViewModel, IManageableTab
	{
		private readonly IMainThreadDispatcher _mainThreadDispatcher;
		private readonly ILayoutModifierService _layoutModifierService;
		private readonly IHistoryManipulatorFactory _historyManipulatorFactory;
		private readonly IParentWindow _parentWindow;
		private bool _canNavigateBack;
		private bool _canNavigateToHome;
		/// <summary>
		/// Created once in the constructor to tie CanNavigateBack and CanNavigateToHome to History;
		/// disposed in OnUnload.
		/// </summary>
		private readonly IDisposable _historyPropertyChain;
		/// <summary>
		/// Rebuilt by every ShowCurrentFrame for the frame then on top; the previous chain is
		/// disposed first, so only one is alive.
		/// </summary>
		private IDisposable _titlePropertyChain;
		private string _appName;
		private ICrossImage _appIcon;
		private Color _appColor;
		private bool _canClose;
		private bool _isSelected;
		private bool _tabStripBaselineVisible;
		private readonly ProgressBar _progressBar;
		internal HistoryStack History { get; } = new HistoryStack();

		IManipulableHistoryStack IManipulableTab.History => History;

		public IFrame CurrentFrame => History.TopFrame;

		public bool CanNavigateBack
		{
			get { return _canNavigateBack; }
			set
			{
				_canNavigateBack = value;
				OnPropertyChanged(nameof(CanNavigateBack));
			}
		}

		public bool CanNavigateToHome
		{
			get { return _canNavigateToHome; }
			set
			{
				_canNavigateToHome = value;
				OnPropertyChanged(nameof(CanNavigateToHome));
			}
		}

		private IHeaderContent _mainFormHeaderContent = new CustomHeaderContent();

		public IHeaderContent MainFormHeaderContent
		{
			get { return _mainFormHeaderContent; }
			set
			{
				_mainFormHeaderContent = value;
				OnPropertyChanged(nameof(MainFormHeaderContent));
			}
		}

		private string _appId = string.Empty;

		public string AppId
		{
			get { return _appId; }
			set
			{
				_appId = value;
				// The setter has no equality check, so every set re-resolves the caption, even
				// with an unchanged value.
				AppIdChanged();
			}
		}

		public string AppName
		{
			get { return _appName; }
			set
			{
				if (string.Equals(_appName, value))
				{
					return;
				}

				_appName = value;
				OnPropertyChanged(nameof(AppName));
			}
		}

		public ICrossImage AppIcon
		{
			get { return _appIcon; }
			set
			{
				if (_appIcon == value)
				{
					return;
				}

				_appIcon = value;
				OnPropertyChanged(nameof(AppIcon));
			}
		}

		public Color AppColor
		{
			get { return _appColor; }
			set
			{
				_appColor = value;
				OnPropertyChanged(nameof(AppColor));
			}
		}

		public ICommand CloseTabCommand { get; set; }

		public ICommand SelectTabCommand { get; set; }

		public bool CanClose
		{
			get { return _canClose; }
			private set
			{
				_canClose = value;
				OnPropertyChanged(nameof(CanClose));
			}
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			private set
			{
				_isSelected = value;
				OnPropertyChanged(nameof(IsSelected));
			}
		}

		public bool TabStripBaselineVisible
		{
			get { return _tabStripBaselineVisible; }
			set
			{
				if (_tabStripBaselineVisible == value)
				{
					return;
				}

				_tabStripBaselineVisible = value;
				OnPropertyChanged(nameof(TabStripBaselineVisible));
			}
		}

		public IProgressBar ProgressBar => _progressBar;

		public Tab(
			IMainThreadDispatcher mainThreadDispatcher,
			ILayoutModifierService layoutModifierService,
			IHistoryManipulatorFactory historyManipulatorFactory,
			IParentWindow parentWindow)
		{
			_mainThreadDispatcher = mainThreadDispatcher;
			_layoutModifierService = layoutModifierService;
			_historyManipulatorFactory = historyManipulatorFactory;
			_parentWindow = parentWindow;
			_historyPropertyChain =
				PropertyChain.Create(
					PropertyChainDirection.RightToLeft,
					PropertyChainInitialUpdate.RightToLeft,
					() =>
						CanNavigateBack == History.CanNavigateBack &&
						CanNavigateToHome == History.CanNavigateToHome);
			_progressBar = new ProgressBar(_mainThreadDispatcher);
		}

		public void Navigate(NavigationRequest navigationRequest, LayoutInfo layoutInfo)
		{
			// Handled before anything else, and without the service's before and after hooks.
			if (IsFormReplaceNavigation(navigationRequest))
			{
				MakeFormReplaceNavigation(navigationRequest, layoutInfo);
				return;
			}

			_layoutModifierService.OnBeforeNavigateInTab(this, navigationRequest, layoutInfo);

			// A current frame that is not a Frame is treated like no frame, which leads to a new
			// frame.
			var currentFrame = CurrentFrame as Frame;

			if (currentFrame != null && currentFrame.CanHandleNavigation(navigationRequest))
			{
				NavigateInFrame(currentFrame, navigationRequest, layoutInfo, null);
				return;
			}

			if (navigationRequest.Intent.PagesToKeep > 0)
			{
				// With no current Frame, formsToKeep is null.
				var formsToKeep = currentFrame?.ExtractFormsToKeep(navigationRequest);
				NavigateInNewFrame(navigationRequest, layoutInfo, formsToKeep);
			}
			else
			{
				NavigateInNewFrame(navigationRequest, layoutInfo, null);
			}
		}

		private void NavigateInNewFrame(NavigationRequest navigationRequest, LayoutInfo layoutInfo, IFormViewModel[] formsToKeep)
		{
			CurrentFrame?.OnHidden();
			var newFrame = CreateFrame(navigationRequest);

			// Computed before the push, while CurrentFrame still refers to the frame being left.
			var animateNavigation = ShouldAnimateNavigation(CurrentFrame, newFrame);

			History.Push(newFrame);

			// Read after the push; when it is false, as for a tab's first frame, the frame is
			// shown with Replace.
			var direction = CanNavigateBack ? NavigationDirection.Forward : NavigationDirection.Replace;
			ShowCurrentFrame(direction, animateNavigation, layoutInfo);

			// The new frame is shown first and then given the request.
			NavigateInFrame(newFrame, navigationRequest, layoutInfo, formsToKeep);
		}

		private void NavigateInFrame(Frame frame, NavigationRequest navigationRequest, LayoutInfo layoutInfo, IFormViewModel[] formsToKeep)
		{
			frame.Navigate(navigationRequest, layoutInfo, formsToKeep);
			_layoutModifierService.OnAfterNavigateInTab(this, frame, navigationRequest, layoutInfo);
		}

		public void NavigateBack(LayoutInfo layoutInfo)
		{
			if (!History.CanNavigateBack)
			{
				return;
			}

			var removedFrame = History.Pop();

			// Compares the popped frame with the frame now revealed beneath it.
			var animateNavigation = ShouldAnimateNavigation(removedFrame, History.TopFrame);

			removedFrame.OnUnload();

			_layoutModifierService.OnAfterNavigateBack(this, layoutInfo);

			// Backward also makes ShowCurrentFrame call OnShownAgain on the revealed frame.
			ShowCurrentFrame(NavigationDirection.Backward, animateNavigation, layoutInfo);
		}

		public void NavigateToHome(LayoutInfo layoutInfo)
		{
			var historyManipulator = CreateHistoryManipulator();

			// With fewer than two frames, there is nothing to remove.
			if (historyManipulator.FrameCount < 2)
			{
				return;
			}

			var beginFromSubGroup = IsSubGroupFrame(historyManipulator.TopFrame);
			// Removes frames until one is left. If the starting top frame is not a subgroup frame,
			// it stops at the first subgroup frame reached. Example: [root, sub, A, B] with top B:
			// removing B and then A exposes sub, so [root, sub] remains. Starting from a subgroup
			// top frame, removal continues down to the root.
			while (historyManipulator.FrameCount > 1)
			{
				historyManipulator.RemoveLastFrame();
				if (!beginFromSubGroup && IsSubGroupFrame(historyManipulator.TopFrame))
				{
					break;
				}
			}

			// History is unchanged until Commit, so this compares the present top frame with the
			// manipulator's resulting top frame.
			var animateNavigation = ShouldAnimateNavigation(History.TopFrame, historyManipulator.TopFrame);
			historyManipulator.Commit(NavigationDirection.Backward, animateNavigation, layoutInfo);
		}

		private bool ShouldAnimateNavigation(IFrame currentFrame, IFrame targetFrame)
		{
			// Animation is skipped only between two group frames when the frame being left has two
			// columns. A null frame is never a group frame.
			if (IsGroupFrame(currentFrame) && IsGroupFrame(targetFrame) && currentFrame.ColumnCount == 2)
			{
				return false;
			}

			return true;
		}

		private bool IsGroupFrame(IFrame frame)
		{
			return IsSubGroupFrame(frame) || IsRootGroupFrame(frame);
		}

		private bool IsSubGroupFrame(IFrame frame)
		{
			// Implicit group navigation does not count as a subgroup, even when the subgroup flag
			// is set.
			return FrameHasNavigationFlag(frame, NavigationFlags.SubGroupNavigation)
				   && !FrameHasNavigationFlag(frame, NavigationFlags.ImplicitGroupNavigation);
		}

		private bool IsRootGroupFrame(IFrame frame)
		{
			return FrameHasNavigationFlag(frame, NavigationFlags.RootGroupNavigation);
		}

		private bool FrameHasNavigationFlag(IFrame frame, NavigationFlags navigationFlag)
		{
			if (frame == null)
			{
				return false;
			}

			return frame.SourceNavigationFlags.HasFlag(navigationFlag);
		}

		private bool IsFormReplaceNavigation(NavigationRequest navigationRequest)
		{
			return navigationRequest.Flags.HasFlag(NavigationFlags.ReplaceSourceForm);
		}

		private void MakeFormReplaceNavigation(NavigationRequest navigationRequest, LayoutInfo layoutInfo)
		{
			History.ApplyOnFrames(frame => frame.Navigate(navigationRequest, layoutInfo, null));
		}

		private Frame CreateFrame(NavigationRequest navigationRequest)
		{
			return new Frame(
				_mainThreadDispatcher, _layoutModifierService,
				_parentWindow, navigationRequest.Intent, navigationRequest.Flags);
		}

		public void ShowCurrentFrame(NavigationDirection direction, bool animate, LayoutInfo layoutInfo)
		{
			var frameToShow = History.TopFrame;

			// A non-animated change is always hinted as Replace, whatever direction was asked for.
			frameToShow.DirectionHint = animate ? direction : NavigationDirection.Replace;

			LayoutIfNeeded(layoutInfo);

			_titlePropertyChain?.Dispose();
			_titlePropertyChain =
				PropertyChain.Create(
					PropertyChainDirection.RightToLeft,
					PropertyChainInitialUpdate.RightToLeft,
					() =>
						MainFormHeaderContent == CurrentFrame.MainFormHeaderContent &&
						AppId == CurrentFrame.AppId &&
						_progressBar.ProgressTracker == CurrentFrame.ProgressTracker);

			// Raised after the chain is rebuilt, so listeners see the tab's mirrored values
			// already updated.
			OnPropertyChanged(nameof(CurrentFrame));

			if (direction == NavigationDirection.Backward)
			{
				frameToShow.OnShownAgain();
			}
		}

		public virtual void PurgeFrames(Func<IFormViewModel, bool> mainFormPurgeCondition, LayoutInfo layoutInfo)
		{
			var historyManipulator = CreateHistoryManipulator();

			historyManipulator.RemoveMatchingFrames(frame => frame.MainFormMatchesCondition(mainFormPurgeCondition));

			// Purges always commit as an animated backward move.
			historyManipulator.Commit(NavigationDirection.Backward, true, layoutInfo);
		}

		public async Task ReloadAsync()
		{
			if (CurrentFrame != null)
			{
				await CurrentFrame.ReloadAsync();
			}
		}

		public IHistoryManipulator CreateHistoryManipulator()
		{
			return _historyManipulatorFactory.Create(_parentWindow, this);
		}

		public void LayoutIfNeeded(LayoutInfo layoutInfo)
		{
			// The baseline follows the header visibility of the given layout on every call; the
			// frame and progress bar then decide for themselves whether to relayout.
			TabStripBaselineVisible = layoutInfo.FormHeadersVisible;
			CurrentFrame?.LayoutIfNeeded(layoutInfo);
			_progressBar.LayoutIfNeeded(layoutInfo);
		}

		private void AppIdChanged()
		{
			var tabCaption = _layoutModifierService.ResolveTabCaption(this, History);

			// A null caption leaves the current name, icon and color as they are.
			if (tabCaption == null)
			{
				return;
			}

			AppName = tabCaption.Title;
			AppIcon = tabCaption.Icon;
			AppColor = tabCaption.Color;
		}

		public void UpdateState(bool isSelected, bool canClose)
		{
			IsSelected = isSelected;
			CanClose = canClose;
		}

		public void OnHidden()
		{
			// Tells the progress bar its tab is hidden before the current frame is hidden.
			_progressBar.InBackground = true;
			CurrentFrame?.OnHidden();
		}

		public void OnShownAgain()
		{
			_progressBar.InBackground = false;
			CurrentFrame?.OnShownAgain();
		}

		public override void OnUnload()
		{
			// The chains are disposed first so they stop syncing before the progress bar and
			// history unload.
			_titlePropertyChain?.Dispose();
			_historyPropertyChain.Dispose();
			_progressBar.OnUnload();
			History.OnUnload();
			base.OnUnload();
		}
	}
}
