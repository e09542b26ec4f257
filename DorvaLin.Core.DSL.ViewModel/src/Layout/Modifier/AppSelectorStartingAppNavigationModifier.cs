/*
 * Opens the configured starting app after a startup navigation in a tab, together with the groups
 * above it in the app network. The StartApp setting is parsed into a reference, looked up in the
 * repository and walked upward to just below the root group. Each item on that path then builds
 * its navigation request asynchronously. The requests are applied either in a two-column layout,
 * where an implicit default app may fill the current frame, or in a one-column layout. If the
 * requests are not ready at once, the work waits under the form's progress indicator and then
 * navigates on the main thread.
 */
namespace DorvaLin.Core.DSL.ViewModel.Layout.Modifier
{
    using Form = DorvaLin.Core.Framework.Form;
    using VelreRa.Extensions;
    using VelreRa.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using DorvaLin.Core.DSL.ViewModel.InApp;
    using DorvaLin.Core.Framework.Common.Threading;
    using DorvaLin.Core.Framework.Layout;
    using DorvaLin.Core.Framework.Layout.Notification;
    using DorvaLin.Core.Framework.Navigation;

    /// <summary>
    /// Layout modifier for startup navigations; the base class receives the navigation decision
    /// service and the special in-app reference provider, which is read back below as
    /// SpecialInAppReferenceProvider.
    /// </summary>
    [LayoutModifier]
    public class AppSelectorStartingAppNavigationModifier : AppSelectorLayoutModifierBase
    {
        private static readonly ILogger Logger = LogManager.Get<AppSelectorStartingAppNavigationModifier>();

        private readonly IAppNetworkItemRepository _appNetworkItemRepository;

        /// <summary>
        /// Supplies the StartApp URL that names the starting app.
        /// </summary>
        private readonly DorvaLin.Core.Base.Setting.ISettings _settings;

        /// <summary>
        /// Runs the final navigations on the main thread once request creation has had to await.
        /// </summary>
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Shows the error notification when a starting app request cannot be built.
        /// </summary>
        private readonly IWindowManager _windowManager;

        public AppSelectorStartingAppNavigationModifier(
            INavigationDecisionService navigationDecisionService,
            ISpecialInAppReferenceProvider specialInAppReferenceProvider,
            IAppNetworkItemRepository appNetworkItemRepository,
            DorvaLin.Core.Base.Setting.ISettings settings,
            IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager)
            : base(navigationDecisionService, specialInAppReferenceProvider)
        {
            this._appNetworkItemRepository = appNetworkItemRepository;
            this._settings = settings;
            this._mainThreadDispatcher = mainThreadDispatcher;
            this._windowManager = windowManager;
        }

        /// <summary>
        /// The async work is not awaited here. If request creation completes synchronously, the
        /// navigations still run before this method returns; otherwise they run later.
        /// </summary>
        public override void OnAfterNavigateInTab(ITab tab, IFrame targetFrame, NavigationRequest navigationRequest, LayoutInfo layoutInfo)
        {
            if (IsStartupNavigation(navigationRequest))
            {
                this.NavigateToStartingAppAsync(tab, navigationRequest.TargetForm, layoutInfo).Forget();
            }
        }

        private async Task NavigateToStartingAppAsync(ITab tab, Form.IFormViewModel sourceForm, LayoutInfo layoutInfo)
        {
            // The task is started here but awaited only later, so its Status can show whether it
            // already finished. For example, with no starting apps the loop never runs and the
            // task is complete at once.
            var startingAppNavigationRequestsTask = this.CreateStartingAppNavigationRequestsAsync(sourceForm);
            if (startingAppNavigationRequestsTask.Status == TaskStatus.RanToCompletion)
            {
                this.ExecuteStartingAppNavigations(tab, sourceForm, layoutInfo, startingAppNavigationRequestsTask.Result);
            }
            else
            {
                // While waiting, a two-column selector gets the implicit default app in its
                // current frame right away, so the frame is navigated before the wait rather than
                // only after it.
                if (this.HasTwoColumnSelector(layoutInfo.DisplayClass))
                {
                    this.NavigateToImplicitDefaultApp(tab, sourceForm, layoutInfo);
                }

                // Stays empty unless the awaited task assigns it inside the progress callback.
                IReadOnlyList<NavigationRequest> startingAppNavigationRequests = Array.Empty<NavigationRequest>();

                await sourceForm.ExecuteWithProgressAsync(async () =>
                {
                    startingAppNavigationRequests = await startingAppNavigationRequestsTask;
                });
                
                // The continuation after the await may resume off the main thread, so the
                // navigations are marshalled back to it.
                _mainThreadDispatcher.Invoke(() => this.ExecuteStartingAppNavigations(
                    tab,
                    sourceForm,
                    layoutInfo,
                    startingAppNavigationRequests));
            }
        }

        private void ExecuteStartingAppNavigations(
            ITab tab,
            Form.IFormViewModel sourceForm,
            LayoutInfo layoutInfo,
            IReadOnlyList<NavigationRequest> startingAppNavigationRequests)
        {
            var hasStartingAppNavigations = startingAppNavigationRequests.Any();
            if (this.HasTwoColumnSelector(layoutInfo.DisplayClass))
            {
                if (hasStartingAppNavigations)
                {
                    this.ExecuteStartingAppNavigationsInTwoColumns(tab, sourceForm, layoutInfo, startingAppNavigationRequests);
                    return;
                }

                // With no requests, the implicit default app is shown only while the frame has
                // fewer than two columns. With two or more columns nothing is navigated, which
                // also covers the async path where the default app may already have been navigated
                // before the wait.
                if (tab.CurrentFrame.ColumnCount < 2)
                {
                    this.NavigateToImplicitDefaultApp(tab, sourceForm, layoutInfo);
                    return;
                }
            }
            else
            {
                if (hasStartingAppNavigations)
                {
                    this.ExecuteStartingAppNavigationsInOneColumn(tab, layoutInfo, startingAppNavigationRequests);
                    return;
                }

                // In one column with no starting app requests, the default app opens in the whole
                // tab only when the default root in-app has this id. Otherwise the startup view is
                // left as it is.
                const string cockpitInAppId = "smartdesign.cockpit.mobile";
                var hasCockpitAsDefaultRootApp = this.SpecialInAppReferenceProvider.DefaultRootInApp.InAppId == cockpitInAppId;
                if (hasCockpitAsDefaultRootApp)
                {
                    tab.Navigate(this.CreateDefaultAppNavigationRequest(sourceForm), layoutInfo);
                }
            }
        }

        private void ExecuteStartingAppNavigationsInTwoColumns(
            ITab tab,
            Form.IFormViewModel sourceForm,
            LayoutInfo layoutInfo,
            IEnumerable<NavigationRequest> startingAppNavigationRequests)
        {
            // Requests run in list order, from the group nearest the root down to the starting app
            // itself.
            foreach (var startingAppNavigationRequest in startingAppNavigationRequests)
            {
                this.ExecuteStartingAppNavigationInTwoColumns(tab, sourceForm, layoutInfo, startingAppNavigationRequest);
            }
        }

        private void ExecuteStartingAppNavigationInTwoColumns(
            ITab tab,
            Form.IFormViewModel sourceForm,
            LayoutInfo layoutInfo,
            NavigationRequest startingAppNavigationRequest)
        {
            // A request with PagesToKeep of zero counts as clearing its target, so it navigates
            // the whole tab instead of the current frame.
            var clearTarget = startingAppNavigationRequest.Intent.PagesToKeep == 0;
            var isRootGroupSelector = this.IsRootGroupSelectorNavigation(startingAppNavigationRequest);
            var hasSourcePagesSelected = tab.CurrentFrame.SourceNavigationFlags.HasFlag(NavigationFlags.PagesSelected);

            // The implicit default app goes into the current frame first for a root group selector
            // request, or when the source frame carries PagesSelected and the request clears its
            // target. Example: PagesToKeep 0 with PagesSelected set opens the default app in the
            // frame, then navigates the tab with the request.
            if (isRootGroupSelector || (hasSourcePagesSelected && clearTarget))
            {
                this.NavigateToImplicitDefaultApp(tab, sourceForm, layoutInfo);
            }

            // A root group selector request is never navigated itself; the default app stands in
            // for it.
            if (isRootGroupSelector)
            {
                return;
            }

            if (clearTarget)
            {
                tab.Navigate(startingAppNavigationRequest, layoutInfo);
            }
            else
            {
                tab.CurrentFrame.Navigate(startingAppNavigationRequest, layoutInfo);
            }
        }

        private void ExecuteStartingAppNavigationsInOneColumn(
            ITab tab,
            LayoutInfo layoutInfo,
            IEnumerable<NavigationRequest> startingAppNavigationRequests)
        {
            foreach (var startingAppNavigationRequest in startingAppNavigationRequests)
            {
                this.NavigateToStartingAppInOneColumnMode(tab, layoutInfo, startingAppNavigationRequest);
            }
        }

        private void NavigateToStartingAppInOneColumnMode(
            ITab tab,
            LayoutInfo layoutInfo,
            NavigationRequest startingAppNavigationRequest)
        {
            // In one column, root group selector requests are skipped and every other request
            // navigates the whole tab.
            var isRootGroupSelector = this.IsRootGroupSelectorNavigation(startingAppNavigationRequest);
            if (!isRootGroupSelector)
            {
                tab.Navigate(startingAppNavigationRequest, layoutInfo);
            }
        }

        /// <summary>
        /// Builds one request per path item, awaiting each in turn so the list keeps path order. An
        /// InvalidAppNetworkNavigationException on any item logs the error, shows a notification
        /// and returns an empty list, discarding requests already built. Callers therefore get the
        /// whole path or nothing.
        /// </summary>
        private async Task<IReadOnlyList<NavigationRequest>> CreateStartingAppNavigationRequestsAsync(Form.IFormViewModel sourceForm)
        {
            var appNetworkItems = this.ResolveStartingApps();

            var startupAppNavigationRequests = new List<NavigationRequest>();
            foreach (var appNetworkItem in appNetworkItems)
            {
                try
                {
                    var navigationRequest = await appNetworkItem.CreateNavigationRequestAsync(sourceForm);
                    startupAppNavigationRequests.Add(navigationRequest);
                }
                catch (InvalidAppNetworkNavigationException e)
                {
                    Logger.Error($"Failed creating starting app navigation for {appNetworkItem.Reference.Url}.", e);

                    // The localized "not available" text is shown alone when the exception has no
                    // display message; otherwise that message follows it on a new line.
                    var message = string.IsNullOrEmpty(e.DisplayMessage)
                        ? Base.Resource.Strings.Strings.ErrorMessageStartingCategoryNotAvailable
                        : Base.Resource.Strings.Strings.ErrorMessageStartingCategoryNotAvailable + "\n" + e.DisplayMessage;
                    var notificationViewModel = new NotificationViewModel(message: message, icon: "notification_icon_error");

                    this._windowManager.ShowNotification(notificationViewModel);

                    return Array.Empty<NavigationRequest>();
                }
            }

            return startupAppNavigationRequests;
        }

        /// <summary>
        /// An unparsable StartApp URL, or a reference missing from the repository, yields no
        /// starting apps and so an empty request list.
        /// </summary>
        private IEnumerable<IAppNetworkItem> ResolveStartingApps()
        {
            AppNetworkItemReference startingAppReference;
            if (!AppNetworkItemReference.TryCreateFromUrl(this._settings.StartApp.Value, out startingAppReference)
                || !this._appNetworkItemRepository.TryGetItem(startingAppReference, out var rootAppNetworkItem))
            {
                return Enumerable.Empty<IAppNetworkItem>();
            }

            // The path is collected from the starting app upward, so it is reversed to begin at
            // the topmost group below the root.
            return this.ResolveAppNetworkPath(rootAppNetworkItem).Reverse();
        }

        /// <summary>
        /// Example: starting app C in group B, with B in root group R, yields C then B, and R is
        /// left out. If the item itself is a root group, only that item is yielded. The walk also
        /// stops at an item with no parent.
        /// </summary>
        private IEnumerable<IAppNetworkItem> ResolveAppNetworkPath(IAppNetworkItem appNetworkItem)
        {
            if (IsRootGroupItem(appNetworkItem))
            {
                yield return appNetworkItem;
                yield break;
            }

            while (appNetworkItem != null && !IsRootGroupItem(appNetworkItem))
            {
                yield return appNetworkItem;

                appNetworkItem = appNetworkItem.ParentGroup;
            }
        }

        /// <summary>
        /// Unlike tab.Navigate, this navigates only the tab's current frame.
        /// </summary>
        private void NavigateToImplicitDefaultApp(ITab tab, Form.IFormViewModel sourceForm, LayoutInfo layoutInfo)
        {
            var navigationRequest = this.CreateImplicitDefaultAppNavigationRequest(sourceForm);
            tab.CurrentFrame.Navigate(navigationRequest, layoutInfo);
        }

        /// <summary>
        /// True only for a group item whose IsRootGroup is true; null and non-group items give
        /// false.
        /// </summary>
        internal static bool IsRootGroupItem(IAppNetworkItem item)
        {
            return (item as IGroupAppNetworkItem)?.IsRootGroup == true;
        }
    }
}
