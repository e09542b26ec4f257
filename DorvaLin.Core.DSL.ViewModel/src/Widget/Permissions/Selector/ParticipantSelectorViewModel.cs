/*
 * Builds the participant picker for permissions by loading users, groups and resources accessible
 * for the current object type. Each list becomes its own tab, and then the shared base
 * initialization runs. Item selection changes are passed to the injected validator. That validator
 * decides which items stay enabled.
 */
using System;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    public class ParticipantSelectorViewModel : PermissionSelectorViewModelBase
    {
        #region Construction & Destruction

        public ParticipantSelectorViewModel(IMainThreadDispatcher mainThreadDispatcher, PermissionSelectorItemFactory permissionItemFactory, IPermissionOwnerRepository permissionOwnerRepository, 
                                            ISession session, IParticipantSelectorConfig participantSelectorConfig, IPermissionSelectorValidator permissionSelectorValidator, 
                                            IDelayedExecutorFactory delayedExecutorFactory, ICrossDispatcher crossDispatcher, IPermissionConflictChecker permissionConflictChecker, ITimerFactory timerFactory)
                                            : base(mainThreadDispatcher, permissionItemFactory, permissionOwnerRepository, session, participantSelectorConfig, permissionSelectorValidator, delayedExecutorFactory, crossDispatcher, permissionConflictChecker, timerFactory)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The three repository calls are awaited one after another, so the tabs appear in a fixed
        /// order: users, groups, resources. If any load or tab setup throws, the catch ends the
        /// method quietly. In that case base.Initialize is not reached.
        /// </summary>
        public async override void Initialize()
        {
            try
            {
                // A missing Parameters object yields a null type name, which is passed on to the
                // repository unchanged.
                var objectTypeName = Parameters?.ObjectTypeName;
                var userObjects = await PermissionOwnerRepository.GetAccessibleUsers(objectTypeName);
                var groupObjects = await PermissionOwnerRepository.GetAccessibleGroups(objectTypeName);
                var resourceObjects = await PermissionOwnerRepository.GetAccessibleResources(objectTypeName);

                SetupTab(userObjects, Strings.PermissionSelectorTabUsers);
                SetupTab(groupObjects, Strings.PermissionSelectorTabGroups);
                SetupTab(resourceObjects, Strings.PermissionSelectorTabResources);

                // The base initialization runs only after all three tabs have been set up.
                base.Initialize();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The sender and the new flag are ignored; the validator looks at the whole current
        /// selection instead. With TortaVelPermissionSelectorValidator, for example, a lone
        /// selected participant gets disabled.
        /// </summary>
        public override void OnSelectedChanged(object sender, bool e)
        {
            PermissionSelectorValidator.OnParticipantSelectionChanged();
        }

        #endregion
    }
}
