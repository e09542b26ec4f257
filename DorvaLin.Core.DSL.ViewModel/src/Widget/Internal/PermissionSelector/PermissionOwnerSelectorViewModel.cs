/*
 * Permission owner selector that loads every user and every group from the repository, with no
 * filtering by object type, and shows them on two tabs. Tabs are initialized as in the base class
 * but with ShouldDisableCurrentUser set, so a page disables the current user's entry when it is
 * already selected. Selection changes are reported to the validator as permission owner changes.
 */
using System;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Metadata.PermissionOwner;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using VelreRa.Util;
using DorvaLin.Core.Framework.Form;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector
{
    public class PermissionOwnerSelectorViewModel
        : PermissionSelectorViewModelBase
    {
        #region Initiaize

        public PermissionOwnerSelectorViewModel(IMainThreadDispatcher mainThreadDispatcher,
            PermissionSelectorItemFactory permissionItemFactory, IPermissionOwnerRepository permissionOwnerRepository,
            ISession session, IParticipantSelectorConfig participantSelectorConfig, IPermissionSelectorValidator permissionSelectorValidator,
            IDelayedExecutorFactory delayedExecutorFactory, ITaskExecutor taskExecutor,
            IPermissionConflictChecker permissionConflictChecker, ITimerFactory timerFactory)
            : base(mainThreadDispatcher, permissionItemFactory, permissionOwnerRepository, session,
                participantSelectorConfig, permissionSelectorValidator, delayedExecutorFactory, taskExecutor, permissionConflictChecker, timerFactory)
        {
        }

        #endregion

        #region WidgetViewModel<IPermissionSelectorDefinition>

        /// <summary>
        /// This is async void, so a failed fetch is caught here; the tabs are then not set up,
        /// and base.Initialize runs after the lists have loaded or the fetch has failed.
        /// </summary>
        public override async void Initialize()
        {
            try
            {
                // Unlike the participant selector, these lists are not limited to the form's
                // object type, and no resource tab is built. Groups are requested only after the
                // users have arrived.
                var users = await PermissionOwnerRepository.GetAllUsers();
                var groups = await PermissionOwnerRepository.GetAllGroups();

                SetupTab<UserObject>(users, Strings.PermissionSelectorTabUsers);
                SetupTab<GroupObject>(groups, Strings.PermissionSelectorTabGroups);
            }
            catch (Exception)
            {
            }
            base.Initialize();
        }

        #endregion

        #region SetupTab override
        protected override void InitializeTab(PermissionSelectorPageViewModel permissionSelectorPageViewModel, TranslationProperty tabText, PermissionSelectorStandaloneFormContext formContext)
        {
            base.InitializeTab(permissionSelectorPageViewModel, tabText, formContext);
            // The page checks this flag in ApplyContext and then disables the current user's entry
            // if it is selected, so that entry cannot be deselected.
            permissionSelectorPageViewModel.ShouldDisableCurrentUser = true;
        }
        #endregion

        public override void OnSelectedChanged(object sender, bool e)
        {
            // The selection value is not used; the validator is only told that the owner selection
            // changed.
            PermissionSelectorValidator.OnPermissionOwnerSelectionChanged();
        }
    }
}
