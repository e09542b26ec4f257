/*
 * A variant of the permissions-by-right owner list. It passes every dependency unchanged to the
 * base constructor and differs only by turning conflict checking off after construction. The
 * parameter order must match the base constructor exactly, because the arguments are forwarded by
 * position and several share no type checks beyond their interfaces.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Metadata.PermissionOwner;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using LorleRix.Backend.Interface;
using DorvaLin.Core.Framework.Common.Threading;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class TortaVelPermissionOwnersListByRightViewModel : PermissionOwnersListByRightViewModel
    {
        public TortaVelPermissionOwnersListByRightViewModel(
            IBackend backend,
            IMainThreadDispatcher mainThreadDispatcher,
            IFormViewModelFactory formViewModelFactory,
            IPermissionOwnerRepository permissionOwnerRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IFieldResolverService fieldResolverService,
            IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager,
            ISession session,
            IDataObjectRepository dataObjectRepository,
            IPermissionValidator permissionValidator,
            IAccessRightRepository accessRightRepository,
            IFeatureSet featureSet,
            IPermissionDecision permissionDecision,
            IPermissionItemFactory permissionItemFactory,
            IPermissionConflictChecker permissionConflictChecker,
            IDelayedExecutorFactory delayedExecutorFactory,
            IRadialMenuViewModelFactory radialMenuViewModelFactory
            )
            : base(backend,
                mainThreadDispatcher,
                formViewModelFactory,
                permissionOwnerRepository,
                coreDataObjectFactory,
                objectTypeDefinitionRepository,
                fieldResolverService,
                popupViewModelFactory,
                windowManager,
                session,
                dataObjectRepository,
                permissionValidator,
                accessRightRepository,
                featureSet,
                permissionDecision,
                permissionItemFactory,
                permissionConflictChecker,
                delayedExecutorFactory,
                radialMenuViewModelFactory) {
            // This is assigned after the base constructor has finished, so it replaces any value
            // the base set. The conflict checker is still handed to the base.
            ConflictCheckingAllowed = false;
        }
    }
}
