/*
 * Shows the participant permissions of a data object, and is visible only for appointments.
 * InitializeItemsFrom turns the permission collection into item view models and loads the
 * participants' address records. Each user item is linked to its matching address record so that
 * it can navigate there. IsHandledByMe picks out participant permissions, and CreatePermissionFor
 * builds new participant permissions for users chosen in the selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Validation;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.RadialMenu;
using VelreRa.Util;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class TortaVelParticipantsViewModel : PermissionsSelectingViewModel
    {
        /// <summary>
        /// Filled by InitializeItemsFrom and null until its first lookup completes. The same list
        /// is passed to every navigation context, so each context can page through all participant
        /// addresses.
        /// </summary>
        internal IList<ICoreDataObject> PermissionUserAddressDataObjects;

        public override TranslationProperty Caption => (TranslationProperty)Strings.ParticipantsWidgetCaption;

        public TortaVelParticipantsViewModel(IMainThreadDispatcher mainThreadDispatcher, IPermissionOwnerRepository permissionOwnerRepository, ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IWindowManager windowManager, ISession session, IPermissionValidator permissionValidator, IFeatureSet featureSet,
            IPermissionDecision permissionDecision, IPermissionItemFactory permissionItemFactory, IPermissionConflictChecker permissionConflictChecker, IDelayedExecutorFactory delayedExecutorFactory,
            IRadialMenuViewModelFactory radialMenuViewModelFactory, ICustomPopupFactory customPopupFactory, Func<PermissionSelectorViewModelBase> selectorFactory)
            : base(permissionOwnerRepository, coreDataObjectFactory, objectTypeDefinitionRepository, windowManager, session, permissionValidator, featureSet, mainThreadDispatcher, permissionDecision,
                   permissionItemFactory, permissionConflictChecker, delayedExecutorFactory, radialMenuViewModelFactory, customPopupFactory, selectorFactory, AccessRight.FullAccess)
        {
        }

        /// <summary>
        /// Adds a visibility condition (called by TortaVelPermissionsViewModel, as GwInternalPermissionsViewModel's).
        /// </summary>
        public void SetVisibilityCondition(Func<bool> visibilityFunc)
        {
            // The function joins the base visibility aggregate, and the Visibility override below
            // narrows that result further.
            VisibilityAggregator.AddConditionFunc(visibilityFunc, false);
        }

        protected override string PermissionSelectorDialogCaption => Strings.ParticipantsWidgetCaption;

        public override bool ChangePermissionsButtonVisible => true;

        public override bool Visibility
        {
            // Visible only when the base visibility holds, the object is an appointment, and there
            // are items or the form is in edit mode. For example, an appointment with no
            // participants is hidden in view mode but shown in edit mode.
            get { return base.Visibility && ObjectTypeIsAppointment && (HasItems || Mode == Model.Form.FormState.Edit); }
            // The same filter applies on set, so assigning true can still store false.
            set { base.Visibility = value && ObjectTypeIsAppointment && (HasItems || Mode == Model.Form.FormState.Edit); }
        }

        /// <summary>
        /// Because the method is async void, callers resume before the items exist.
        /// SetPermissionItemViewModels runs only after both factory lookups finish.
        /// </summary>
        protected override async void InitializeItemsFrom(IPermissionCollection permissions)
        {
            // Each ToList call builds its own list from the permission collection for each factory
            // call.
            PermissionUserAddressDataObjects = await PermissionItemFactory.GetParticipantsAsAddressDataObjects(permissions.ToList());

            var permissionItemViewModels = (await PermissionItemFactory.GetParticipantsAsItemViewModels(permissions.ToList())).ToList();

            foreach (var permissionItemViewModel in permissionItemViewModels)
            {
                permissionItemViewModel.Mode = Mode;
                // A weak reference keeps the item from holding the data object alive.
                permissionItemViewModel.AssociatedCoreDataObject = new WeakReference<ICoreDataObject>(CoreDataObject);

                if (permissionItemViewModel.Object is IUserObject userObject)
                {
                    // The user's address record is found by GGUID. The cast requires every address
                    // object to implement ICoreXrmObject, otherwise it throws. Users without a
                    // matching address get no navigation target.
                    var addressCoreDataObject = PermissionUserAddressDataObjects.FirstOrDefault(permission => ((ICoreXrmObject)permission).GGUID.Equals(userObject.GGUIDOfAddressRecord));
                    if (addressCoreDataObject != null)
                    {
                        // The context item is built only on first use. It carries the whole
                        // address list, with this address selected, and a hardcoded summary
                        // configuration.
                        permissionItemViewModel.ContextToNavigateLazy = new Lazy<IContextItem>(
                            () => new DataObjectWithCustomMassDataContextItem(PermissionUserAddressDataObjects,
                                addressCoreDataObject,
                                SummaryConfiguration.CreateHardcoded("CAPTION", "DESCRIPTION", "ICON")));
                    }
                }
            }

            // Only the converted items are published. The field above is already set by this
            // point.
            SetPermissionItemViewModels(permissionItemViewModels);
        }

        public override bool IsHandledByMe(Permission p)
        {
            // The participant decision comes from the injected IPermissionDecision, and the base
            // class uses this result to tell which permissions this widget owns.
            return PermissionDecision.IsParticipant(p);
        }

        /// <summary>
        /// Participants added here always get the participant role and full access (as every
        /// participant this version creates: invitations, new calendar appointments, the creator),
        /// whatever the access right given to the base class.
        /// </summary>
        public override Permission CreatePermissionFor(PermissionsItemViewModelBase permissionSelectorItemViewModel)
        {
            // The owner GUID comes from the selected item's object, and the role tag comes from
            // TortaVelPermissionDecision.ParticipantRole.
            return new Permission()
            {
                RightOwnerGguid = permissionSelectorItemViewModel.Object.GGUID,
                AccessRight = Permission.Right.Full,
                Role = TortaVelPermissionDecision.ParticipantRole.ToTag()
            };
        }
    }
}
