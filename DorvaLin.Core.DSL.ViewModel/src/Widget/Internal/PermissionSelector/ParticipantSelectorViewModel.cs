/*
 * Fills the participant selector with the users, groups and resources that the repository reports
 * as accessible for the form's object type, one tab each. Each tab is built through the base
 * class's SetupTab. Each selection change is passed to the validator as a participant change.
 */
using System;
using VelreRa.Util;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Metadata.PermissionOwner;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector
{
    public class ParticipantSelectorViewModel : PermissionSelectorViewModelBase
    {
        #region Init

        public ParticipantSelectorViewModel(IMainThreadDispatcher mainThreadDispatcher,
            PermissionSelectorItemFactory permissionItemFactory, IPermissionOwnerRepository permissionOwnerRepository,
            ISession session, IParticipantSelectorConfig participantSelectorConfig, IPermissionSelectorValidator permissionSelectorValidator,
            IDelayedExecutorFactory delayedExecutorFactory, ITaskExecutor taskExecutor,
            IPermissionConflictChecker permissionConflictChecker, ITimerFactory timerFactory)
            : base(
                mainThreadDispatcher, permissionItemFactory, permissionOwnerRepository, session,
                participantSelectorConfig, permissionSelectorValidator, delayedExecutorFactory, taskExecutor,
                permissionConflictChecker, timerFactory)
        {
        }

        #endregion

        #region WidgetViewModel<IPermissionSelectorDefinition>

        /// <summary>
        /// This is async void: the caller does not wait for it, and base.Initialize runs only after
        /// all three list lookups have finished.
        /// </summary>
        public override async void Initialize()
        {
            try
            {
                // This is null when there is no form context, and the null name is then passed to
                // all three lookups as it is.
                var objectTypeName = FormContext?.ObjectTypeName;

                // The lookups run one after another. A failure in any of them skips the remaining
                // lookups and all three tab setups.
                var users = await PermissionOwnerRepository.GetAccessibleUsers(objectTypeName);
                var groups = await PermissionOwnerRepository.GetAccessibleGroups(objectTypeName);
                var resources = await PermissionOwnerRepository.GetAccessibleResources(objectTypeName);

                SetupTab<UserObject>(users, Strings.PermissionSelectorTabUsers);
                SetupTab<GroupObject>(groups, Strings.PermissionSelectorTabGroups);
                SetupTab<ResourceObject>(resources, Strings.PermissionSelectorTabResources);
            }
            catch (Exception ex)
            {
                // The exception is only written to debug output, so a failed lookup leaves the
                // selector without its tabs instead of stopping initialization.
                System.Diagnostics.Debug.WriteLine(ex);
            }

            base.Initialize();
        }

        #endregion

        /// <summary>
        /// The sender and the new selection value are not used; the validator is only told that the
        /// participant selection changed.
        /// </summary>
        public override void OnSelectedChanged(object sender, bool e)
        {
            PermissionSelectorValidator.OnParticipantSelectionChanged();
        }
    }
}
