/*
 * Builds the picker for choosing permission owners from all users and groups, with no filter by
 * object type and no resources tab. Each page it creates is marked to disable the current user.
 * Selection changes go to the validator's owner-specific rule.
 */
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    public class PermissionOwnerSelectorViewModel : PermissionSelectorViewModelBase
    {
        #region Construction & Destruction

        public PermissionOwnerSelectorViewModel(IMainThreadDispatcher mainThreadDispatcher, PermissionSelectorItemFactory permissionItemFactory, IPermissionOwnerRepository permissionOwnerRepository, 
                                                ISession session, IParticipantSelectorConfig participantSelectorConfig, IPermissionSelectorValidator permissionSelectorValidator, 
                                                IDelayedExecutorFactory delayedExecutorFactory, ICrossDispatcher crossDispatcher, IPermissionConflictChecker permissionConflictChecker, ITimerFactory timerFactory)
                                                : base(mainThreadDispatcher, permissionItemFactory, permissionOwnerRepository, session, participantSelectorConfig, permissionSelectorValidator, delayedExecutorFactory, crossDispatcher, permissionConflictChecker, timerFactory)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Unlike the participant selector, there is no try/catch here, so a failing load
        /// propagates out of this async void method. The tabs are created before base.Initialize
        /// runs.
        /// </summary>
        public async override void Initialize()
        {
            var userObjects = await PermissionOwnerRepository.GetAllUsers();
            var groupObjects = await PermissionOwnerRepository.GetAllGroups();

            SetupTab(userObjects, Strings.PermissionSelectorTabUsers);
            SetupTab(groupObjects, Strings.PermissionSelectorTabGroups);

            base.Initialize();
        }

        /// <summary>
        /// The flag is set after base.InitializeTab has configured the page, so every tab built by
        /// this class has the current user disabled.
        /// </summary>
        protected override void InitializeTab(PermissionSelectorPageViewModel permissionSelectorPageViewModel, string tabText, PermissionSelectorParameters parameters)
        {
            base.InitializeTab(permissionSelectorPageViewModel, tabText, parameters);
            permissionSelectorPageViewModel.ShouldDisableCurrentUser = true;
        }

        /// <summary>
        /// Hands the change to the owner rule. With the TortaVel validator, that rule disables the
        /// last unselected member of the set that must keep one unselected.
        /// </summary>
        public override void OnSelectedChanged(object sender, bool e)
        {
            PermissionSelectorValidator.OnPermissionOwnerSelectionChanged();
        }

        #endregion
    }
}
