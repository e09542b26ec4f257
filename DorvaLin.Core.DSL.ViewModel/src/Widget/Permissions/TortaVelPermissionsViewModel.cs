/*
 * Composite widget holding the participants and permission owners children, both added in
 * Initialize. ApplyContext gives itself and both children the same visibility condition: the
 * object type is user-sensitive and is not Address. This is done before base.ApplyContext runs.
 * When the context has no primary data object, no condition is added.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class TortaVelPermissionsViewModel : CompositeWidgetViewModel, IPermissionsViewModel
    {
        private readonly TortaVelParticipantsViewModel _tortaVelParticipantsViewModel;
        private readonly TortaVelPermissionOwnersViewModel _tortaVelPermissionOwnersViewModel;

        public TortaVelPermissionsViewModel(TortaVelParticipantsViewModel tortaVelParticipantsViewModel, TortaVelPermissionOwnersViewModel tortaVelPermissionOwnersViewModel) {
            _tortaVelParticipantsViewModel = tortaVelParticipantsViewModel;
            _tortaVelPermissionOwnersViewModel = tortaVelPermissionOwnersViewModel;

            // This is set in the constructor, so it is in place before Initialize or any context
            // is applied.
            VisibleWhenNoVisibleChildrenPresented = true;
        }

        public override void Initialize() {
            base.Initialize();

            AddChildWidget(_tortaVelParticipantsViewModel);
            AddChildWidget(_tortaVelPermissionOwnersViewModel);
        }

        public override async Task ApplyContext(IContext context) {
            ICoreDataObject coreDataObject = null;
            if (context.TryGetPrimary(out DataObjectContextItem dataObjectContextItem)) {
                coreDataObject = dataObjectContextItem.DataObject;
            }

            if (coreDataObject != null) {
                // The lambdas capture coreDataObject and are evaluated whenever visibility is
                // checked. Each ApplyContext call adds another copy of the condition.
                VisibilityAggregator.AddConditionFunc(() => coreDataObject.ObjectTypeDefinition.IsUserSensitive && coreDataObject.ObjectTypeName != ObjectTypeNames.Address);
                _tortaVelParticipantsViewModel.SetVisibilityCondition(() => coreDataObject.ObjectTypeDefinition.IsUserSensitive && coreDataObject.ObjectTypeName != ObjectTypeNames.Address);
                _tortaVelPermissionOwnersViewModel.SetVisibilityCondition(() => coreDataObject.ObjectTypeDefinition.IsUserSensitive && coreDataObject.ObjectTypeName != ObjectTypeNames.Address);
            }

            await base.ApplyContext(context);
        }
    }
}
