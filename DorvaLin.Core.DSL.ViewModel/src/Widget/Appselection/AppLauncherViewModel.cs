/*
 * Builds an app launcher widget that shows one tile for each app id in its definition and, when a
 * tile is picked, opens a temporary app selection group holding all the tiles and then the picked
 * app on top of it. Initialize resolves the ids through the app network repository, and the widget
 * stays hidden unless at least one tile results. A pick flows through InAppSelectedCommand into
 * NavigateToItemAsync. That method first gets the group's navigation request from the owner form,
 * then requests the app's navigation from the group's target form. Errors are logged and shown in
 * a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Appselection;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Appselection
{
    public class AppLauncherViewModel : WidgetViewModel<IAppLauncherDefinition>
    {
        private static readonly ILogger Logger = LogManager.Get<AppLauncherViewModel>();

        private readonly IAppNetworkItemRepository _appNetworkItemRepository;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly INavigationService _navigationService;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IDialogManager _dialogManager;
        private readonly IImageProviders _imageProviders;

        private IReadOnlyCollection<AppNetworkItemViewModel> _inApps;

        /// <summary>
        /// Converts the definition's caption to a string, or converts an empty string when there is
        /// no definition or caption; NavigateToItemAsync uses the default selector title when this
        /// comes out empty.
        /// </summary>
        public string Caption => (string)(Definition?.Caption ?? (TranslationProperty)string.Empty);

        public IAppSelectorSizeProvider AppSelectorSizeProvider { get; }

        public IReadOnlyCollection<AppNetworkItemViewModel> InApps
        {
            get => _inApps;
            private set
            {
                _inApps = value;
                OnPropertyChanged(nameof(InApps));
            }
        }

        /// <summary>
        /// Every read of the property wraps InAppSelectedAsync in a new command instance.
        /// </summary>
        public IAsyncCommand InAppSelectedCommand => new AsyncCommand<AppNetworkItemViewModel>(InAppSelectedAsync);

        public AppLauncherViewModel(IAppNetworkItemRepository appNetworkItemRepository,
            IInAppDefinitionRepository inAppDefinitionRepository, INavigationDecisionService navigationDecisionService,
            INavigationService navigationService, IDeviceInfoProvider deviceInfoProvider,
            IMainThreadDispatcher mainThreadDispatcher, IDialogManager dialogManager,
            IImageProviders imageProviders)
        {
            _appNetworkItemRepository = appNetworkItemRepository;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _navigationDecisionService = navigationDecisionService;
            _navigationService = navigationService;
            _mainThreadDispatcher = mainThreadDispatcher;
            _dialogManager = dialogManager;
            _imageProviders = imageProviders;
            AppSelectorSizeProvider = new AppSelectorSizeProviderViewModel(deviceInfoProvider);
            // Keeps the widget hidden while InApps is null or empty, which includes the time
            // before Initialize runs and the case where no id resolves.
            VisibilityAggregator.AddConditionFunc(() => InApps?.Any() == true, false);
        }

        public override void Initialize()
        {
            base.Initialize();

            // ToArray runs the lazy iterator once, so the repository lookups happen here and not
            // on every enumeration; the setter then raises the change notification.
            InApps = GetInAppViewModels().ToArray();
        }

        /// <summary>
        /// Yields nothing when there is no definition or no id list. Ids the repository cannot find
        /// are skipped silently, tiles follow the order of AppIds, and a repeated id gives a
        /// repeated tile.
        /// </summary>
        private IEnumerable<AppNetworkItemViewModel> GetInAppViewModels()
        {
            if (Definition?.AppIds != null)
            {
                foreach (var appId in Definition.AppIds)
                {
                    if (_appNetworkItemRepository.TryGetItem(appId, out var appNetworkItem))
                    {
                        yield return CreateInAppViewModel(appNetworkItem);
                    }
                }
            }
        }

        private AppNetworkItemViewModel CreateInAppViewModel(IAppNetworkItem appNetworkItem)
        {
            return new AppNetworkItemViewModel(appNetworkItem);
        }

        private async Task InAppSelectedAsync(AppNetworkItemViewModel appNetworkItemViewModel)
        {
            var appNetworkItem = appNetworkItemViewModel?.AppNetworkItem;

            // Ignores a null tile or item, and also does nothing when the widget has no owner
            // form, because the group request needs that form as its source.
            if (appNetworkItem != null && OwnerForm != null)
            {
                await NavigateToItemAsync(appNetworkItem);
            }
        }

        private async Task NavigateToItemAsync(IAppNetworkItem appNetworkItem)
        {
            try
            {
                // The group icon comes from the in-app definition registered under this key and
                // stays null when there is none.
                var icon = _inAppDefinitionRepository.TryGetInApp("smartdesign.appselection", out var inAppDefinition) ? inAppDefinition.Icon : null;

                // A new parentless group with a fresh id is built for every selection, titled with
                // the caption or the default selector title.
                var customGroup = new CustomGroupAppNetworkItem(_navigationDecisionService, null,
                    GUID.Generate(),
                    string.IsNullOrEmpty(Caption) ? Strings.AppSelectorTitle : Caption,
                    _imageProviders.GetIconImage(icon, IconImageOptions.Default));

                // The group gets every tile's item and not only the picked one, so the selection
                // page it opens lists them all.
                foreach (var inApp in InApps)
                {
                    customGroup.Add(inApp.AppNetworkItem);
                }

                // The group request is awaited first because its TargetForm is the source form for
                // the app's request, which is started here but not awaited yet.
                var groupNavigationRequest = await customGroup.CreateNavigationRequestAsync(OwnerForm);
                var navigationRequestTask = appNetworkItem.CreateNavigationRequestAsync(groupNavigationRequest.TargetForm);

                // When the app request already finished with a result, both navigations run at
                // once, group first so that going back from the app returns to the group. In every
                // other case the request is awaited under a progress indicator.
                if (navigationRequestTask.Status == TaskStatus.RanToCompletion && navigationRequestTask.Result != null)
                {
                    _navigationService.Navigate(groupNavigationRequest);
                    _navigationService.Navigate(navigationRequestTask.Result);
                }
                else
                {
                    // After the await the code may run off the main thread, so navigation is sent
                    // to the dispatcher. A null request means nothing opens, not even the group.
                    await ExecuteWithProgressAsync(async () =>
                    {
                        var navigationRequest = await navigationRequestTask;

                        void OpenNavigationRequest()
                        {
                            _navigationService.Navigate(groupNavigationRequest);
                            _navigationService.Navigate(navigationRequest);
                        }

                        if (navigationRequest != null)
                        {
                            _mainThreadDispatcher.Invoke(OpenNavigationRequest);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Cannot navigate to app with reference \"{appNetworkItem.Reference.Url}\"", ex);

                // Shows the DisplayMessage of an InvalidAppNetworkNavigationException when it is
                // not empty, and the generic unknown-error text for every other exception.
                var navigationException = ex as InvalidAppNetworkNavigationException;
                var errorMessage = !string.IsNullOrEmpty(navigationException?.DisplayMessage)
                    ? navigationException.DisplayMessage
                    : Strings.ErrorMessageUnknownError;

                await _dialogManager.ShowDialogAsync(Strings.DialogHintTitle, errorMessage);
            }
        }

        /// <summary>
        /// Group built for a single selection. It is never a root group, and its navigation request
        /// passes the group itself as an AppSelectorFormParameter so the target form knows which
        /// items to list.
        /// </summary>
        private class CustomGroupAppNetworkItem : GroupAppNetworkItem
        {
            public CustomGroupAppNetworkItem(INavigationDecisionService navigationDecisionService, IGroupAppNetworkItem parentGroup, string groupId, string title, ICrossImage icon) : base(navigationDecisionService, parentGroup, groupId, title, null, icon)
            {
            }

            public override bool IsRootGroup => false;

            public override Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm)
            {
                try
                {
                    // The request is flagged as a sub-group navigation, so going back returns to the
                    // app selection it was opened from.
                    return Task.FromResult(NavigationDecisionService.CreateSubGroupNavigationRequest(sourceForm,
                        options => options.WithFlag(NavigationFlags.SubGroupNavigation).WithFormParameters(
                            parameters => parameters.WithParameter(new AppSelectorFormParameter(this)))));
                }
                catch (Exception ex)
                {
                    // A failure while building the request comes back as a faulted task wrapped in
                    // InvalidAppNetworkNavigationException, so the caller sees it when it awaits,
                    // where NavigateToItemAsync catches it.
                    return Task.FromException<NavigationRequest>(new InvalidAppNetworkNavigationException(ex));
                }
            }
        }
    }
}
