/*
 * Base for permission selector widgets that show permission owners on tabs and collect the ones
 * the user selected. Derived classes call SetupTab for each list of owners; each call builds a
 * page widget, appends the page's items to FullList and adds the page as a child. Settings such as
 * the required right and the at-least-one rules come from the standalone form context of the
 * owning form. The validator receives this view model at construction, and item selection changes
 * reach the abstract OnSelectedChanged through handlers attached in Initialize and removed in
 * OnUnload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Metadata.PermissionOwner;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector
{
    public abstract class PermissionSelectorViewModelBase : CompositeWidgetViewModel, IPermissionSelectorViewModel, IPermissionSelectorViewModelBase
    {
        #region Dependencies

        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly PermissionSelectorItemFactory _permissionItemFactory;
        private readonly ISession _session;
        private readonly IParticipantSelectorConfig _participantSelectorConfig;
        protected readonly IPermissionOwnerRepository PermissionOwnerRepository;
        protected readonly IPermissionSelectorValidator PermissionSelectorValidator;
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;
        private readonly ITaskExecutor _taskExecutor;
        private readonly IPermissionConflictChecker _permissionConflictChecker;
        private readonly ITimerFactory _timerFactory;
        #endregion
        
        /// <summary>
        /// Called for each subscribed item's SelectedChanged event; derived classes supply the
        /// reaction.
        /// </summary>
        public abstract void OnSelectedChanged(object sender, bool e);

        /// <summary>
        /// This property and the two read-only properties after SelectedItems read FormContext
        /// directly, so each requires it to be non-null.
        /// </summary>
        public bool NeedAtLeastOneSelected
        {
            get { return FormContext.NeedAtLeastOneSelected; }
        }

        /// <summary>
        /// Builds a new list on each read, in FullList order, holding only the selected items.
        /// </summary>
        public virtual List<PermissionSelectorItemViewModel> SelectedItems
        {
            get { return FullList.Where(permissionSelectorItemViewModel => permissionSelectorItemViewModel.IsSelected).ToList(); }
        }

        public IEnumerable<GUID> PermissionsToHaveAtLeastOneOf
        {
            get { return FormContext.PermissionsToHaveAtLeastOneOf; }
        }

        public Permission.Right Right
        {
            get { return FormContext.Right; }
        }

        public void Enable(IEnumerable<PermissionSelectorItemViewModel> selectedItems)
        {
            SetEnabledOf(selectedItems, true);
        }

        public void Disable(IEnumerable<PermissionSelectorItemViewModel> selectedItems)
        {
            SetEnabledOf(selectedItems, false);
        }

        /// <summary>
        /// Null when there is no owner form or when the form context has another type; a source
        /// intent that is not a StandaloneFormIntentDefinition makes the cast throw.
        /// </summary>
        protected PermissionSelectorStandaloneFormContext FormContext
        {
            get { return ((StandaloneFormIntentDefinition)OwnerForm?.SourceIntent)?.FormContext as PermissionSelectorStandaloneFormContext; }
        }

        public List<PermissionSelectorItemViewModel> FullList { get; } = new List<PermissionSelectorItemViewModel>();

        public PermissionSelectorViewModelBase(IMainThreadDispatcher mainThreadDispatcher, PermissionSelectorItemFactory permissionItemFactory, IPermissionOwnerRepository permissionOwnerRepository, ISession session,
            IParticipantSelectorConfig participantSelectorConfig, IPermissionSelectorValidator permissionSelectorValidator, IDelayedExecutorFactory delayedExecutorFactory, ITaskExecutor taskExecutor, IPermissionConflictChecker permissionConflictChecker, ITimerFactory timerFactory)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _permissionItemFactory = permissionItemFactory;
            PermissionOwnerRepository = permissionOwnerRepository;
            _taskExecutor = taskExecutor;
            _permissionConflictChecker = permissionConflictChecker;
            _timerFactory = timerFactory;
			_session = session;
            _participantSelectorConfig = participantSelectorConfig;
            PermissionSelectorValidator = permissionSelectorValidator;
            _delayedExecutorFactory = delayedExecutorFactory;

            // Runs after every field is assigned but before the body of any derived constructor.
            PermissionSelectorValidator.TakeViewModel(this);
        }

        /// <summary>
        /// Only items already in FullList at this point get a handler; items that SetupTab adds
        /// later are not subscribed here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            foreach (var permissionSelectorItemViewModel in FullList)
            {
                permissionSelectorItemViewModel.SelectedChanged += OnSelectedChanged;
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            PermissionSelectorValidator.DisablePermissionToHaveAtLeastOneOfIfAlone();

            await base.ApplyContext(context);
        }

        protected void SetupTab<T>(IEnumerable<T> permissionOwnerList, TranslationProperty tabText) 
            where T : IPermissionObject
        {
            var standaloneFormContext = FormContext;
            if (standaloneFormContext == null)
            {
                return; // form context is not yet ready to use
            }

            var itemViewModels = permissionOwnerList.Select(permissionOwner => _permissionItemFactory.Build(permissionOwner, false)).ToList();
            
            // The conflict-checking flag and the core data object come from the form context
            // checked above.
            var permissionSelectorPageViewModel = new PermissionSelectorPageViewModel(FormContext.ConflictCheckingAllowed, FormContext.CoreDataObject, _mainThreadDispatcher, itemViewModels, _session, _participantSelectorConfig, _delayedExecutorFactory, _taskExecutor, _permissionConflictChecker, _timerFactory);
            // FullList takes the page's own FullList, not the built list, and repeated SetupTab
            // calls append one tab's items after another.
            FullList.AddRange(permissionSelectorPageViewModel.FullList);

            InitializeTab(permissionSelectorPageViewModel, tabText, standaloneFormContext);

            AddChildWidget(permissionSelectorPageViewModel);
        }

        /// <summary>
        /// Override to configure a page further; the base sets its tab text and the form context's
        /// disabled GUIDs.
        /// </summary>
        protected virtual void InitializeTab(PermissionSelectorPageViewModel permissionSelectorPageViewModel, TranslationProperty tabText, PermissionSelectorStandaloneFormContext formContext)
        {
            permissionSelectorPageViewModel.TabText = tabText;
            permissionSelectorPageViewModel.DisabledGuids = formContext.DisabledGuids;
        }

        /// <summary>
        /// Applies one enabled value to every given item; Enable and Disable are its only callers.
        /// </summary>
        private static void SetEnabledOf(IEnumerable<PermissionSelectorItemViewModel> selectedItems, bool isEnabled)
        {
            foreach (var itemViewModel in selectedItems)
            {
                itemViewModel.IsEnabled = isEnabled;
            }
        }

        public override void OnUnload()
        {
            base.OnUnload();

            // Removing a handler that was never attached has no effect in C#, so items added after
            // Initialize do no harm here.
            foreach (var permissionSelectorItemViewModel in FullList)
            {
                permissionSelectorItemViewModel.SelectedChanged -= OnSelectedChanged;
            }
        }
}
}
