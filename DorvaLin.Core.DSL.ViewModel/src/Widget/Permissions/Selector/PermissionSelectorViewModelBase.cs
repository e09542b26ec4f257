/*
 * Acts as the base for a tabbed permission selector. A derived class calls SetupTab for each group
 * of owners, which sorts them by display name, builds items through the factory, wraps them in a
 * PermissionSelectorPageViewModel and adds that page as a child widget. The items of every tab are
 * also gathered in one combined FullList. Initialize subscribes OnSelectedChanged to each item in
 * it, and OnUnload removes those subscriptions. Parameters supplies most settings and must be set
 * before SetupTab. The validator receives this instance at construction and is called at the start
 * of ApplyContext.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    using Core.Base.Interface;
    using Core.Base.Session;
    using Core.Framework.Context;
    using Core.Framework.Common.Threading;
    using Core.Framework.Data;
    using Core.Framework.Data.Permission.Level;
    using Core.Framework.Data.Permission.Owner;
    using Core.Framework.Widget;
    using ConflictChecking;
    using Validation;
    using VelreRa.Util;
    using DSL.Model.Data;
    using JetBrains.Annotations;
    using VelreRa.Attributes;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using LorleRix.DomainEntity;

    [UsedInGeneratedCode]
    public abstract class PermissionSelectorViewModelBase : CompositeWidgetViewModel, IPermissionSelectorViewModel, IPermissionSelectorViewModelBase
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly PermissionSelectorItemFactory _permissionItemFactory;
        private readonly ISession _session;
        private readonly IParticipantSelectorConfig _participantSelectorConfig;

        protected readonly IPermissionOwnerRepository PermissionOwnerRepository;

        [UsedImplicitly]
        protected readonly IPermissionSelectorValidator PermissionSelectorValidator;

        private readonly IDelayedExecutorFactory _delayedExecutorFactory;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IPermissionConflictChecker _permissionConflictChecker;
        private readonly ITimerFactory _timerFactory;

        [UsedImplicitly]
        public List<PermissionSelectorItemViewModel> FullList { get; } = new List<PermissionSelectorItemViewModel>();

        /// <summary>
        /// Receives SelectedChanged from items across all tabs. Only items already in FullList when
        /// Initialize runs are subscribed, so SetupTab has to run before Initialize.
        /// </summary>
        public abstract void OnSelectedChanged(object sender, bool e);

        public bool NeedAtLeastOneSelected => Parameters.NeedAtLeastOneSelected;

        /// <summary>
        /// Recomputed on every read over all tabs' items and returned as a new list each time.
        /// </summary>
        public virtual List<PermissionSelectorItemViewModel> SelectedItems =>
            FullList.Where(permissionSelectorItemViewModel => permissionSelectorItemViewModel.IsSelected).ToList();

        public IReadOnlyList<GUID> OwnerGuidsToLeaveOneUnselected => Parameters.OwnerGuidsToLeaveOneUnselected;

        public PermissionRight Right => Parameters.Right;

        /// <summary>
        /// Reads through Parameters.CoreDataObject, so both have to be set before this property is
        /// used.
        /// </summary>
        public CoreForeignAccessPermissionLevelType ForeignEditPermission => Parameters.CoreDataObject.Permissions.ForeignAccess.Level.Type;

        /// <summary>
        /// Enable and Disable only set IsEnabled on the items passed in and leave selection
        /// unchanged.
        /// </summary>
        public void Enable(IEnumerable<PermissionSelectorItemViewModel> selectedItems)
        {
            SetEnabledOf(selectedItems, true);
        }

        public void Disable(IEnumerable<PermissionSelectorItemViewModel> selectedItems)
        {
            SetEnabledOf(selectedItems, false);
        }

        public PermissionSelectorParameters Parameters { get; set; }

        public PermissionSelectorViewModelBase(
            IMainThreadDispatcher mainThreadDispatcher,
            PermissionSelectorItemFactory permissionItemFactory,
            IPermissionOwnerRepository permissionOwnerRepository,
            ISession session,
            IParticipantSelectorConfig participantSelectorConfig,
            IPermissionSelectorValidator permissionSelectorValidator,
            IDelayedExecutorFactory delayedExecutorFactory,
            ICrossDispatcher crossDispatcher,
            IPermissionConflictChecker permissionConflictChecker,
            ITimerFactory timerFactory)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _permissionItemFactory = permissionItemFactory;
            PermissionOwnerRepository = permissionOwnerRepository;

            _crossDispatcher = crossDispatcher;
            _permissionConflictChecker = permissionConflictChecker;
            _timerFactory = timerFactory;

            _session = session;
            _participantSelectorConfig = participantSelectorConfig;
            PermissionSelectorValidator = permissionSelectorValidator;

            _delayedExecutorFactory = delayedExecutorFactory;
            // Registers this instance with the validator while still inside the base constructor,
            // so constructors of derived classes have not run yet.
            PermissionSelectorValidator.TakeViewModel(this);
        }

        public override void Initialize()
        {
            base.Initialize();

            // get notified when the selection changed of any item
            foreach (var item in FullList)
            {
                item.SelectedChanged += OnSelectedChanged;
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            // The validator adjusts items before the base class applies the context.
            PermissionSelectorValidator.DisablePermissionToHaveAtLeastOneOfIfAlone();

            await base.ApplyContext(context);
        }

        protected void SetupTab<T>(IEnumerable<T> permissionOwnerList, string tabText)
            where T : IPermissionObject
        {
            // With no Parameters set, the method returns silently and no tab is added.
            var parameters = Parameters;
            if (parameters == null)
            {
                return;
            }

            // Owners are sorted case-insensitively under the current culture, so "alice" comes
            // before "Bob".
            var items = permissionOwnerList
                .OrderBy(permissionOwner => permissionOwner.DisplayName, StringComparer.CurrentCultureIgnoreCase)
                .Select(permissionOwner => _permissionItemFactory.Build(permissionOwner, false))
                .ToList();

            // Every tab gets the same SelectedOwnerGuids, so a preselected GUID takes effect in
            // whichever tab holds that owner.
            var permissionUserSelectorPageViewModel = new PermissionSelectorPageViewModel(Parameters.ConflictCheckingAllowed, Parameters.CoreDataObject,
                Parameters.SelectedOwnerGuids, _mainThreadDispatcher, items, _session, _participantSelectorConfig, _delayedExecutorFactory, _crossDispatcher,
                _permissionConflictChecker, _timerFactory);

            // The page's FullList holds the same item objects, so selections made in a tab show up
            // in SelectedItems and reach OnSelectedChanged.
            FullList.AddRange(permissionUserSelectorPageViewModel.FullList);

            InitializeTab(permissionUserSelectorPageViewModel, tabText, parameters);

            AddChildWidget(permissionUserSelectorPageViewModel);
        }

        /// <summary>
        /// Overridable hook that by default sets only the tab caption and the GUIDs the page
        /// disables in ApplyContext and in every filter.
        /// </summary>
        protected virtual void InitializeTab(PermissionSelectorPageViewModel permissionSelectorPageViewModel, string tabText, PermissionSelectorParameters parameters)
        {
            permissionSelectorPageViewModel.TabText = tabText;
            permissionSelectorPageViewModel.DisabledGuids = parameters.DisabledOwnerGuids;
        }

        private static void SetEnabledOf(IEnumerable<PermissionSelectorItemViewModel> selectedItems, bool isEnabled)
        {
            foreach (var item in selectedItems)
            {
                item.IsEnabled = isEnabled;
            }
        }

        public override void OnUnload()
        {
            base.OnUnload();

            // remove notification
            foreach (var item in FullList)
            {
                // Unsubscribes after the base unload so that items no longer call back into this
                // view model.
                item.SelectedChanged -= OnSelectedChanged;
            }
        }
    }
}
