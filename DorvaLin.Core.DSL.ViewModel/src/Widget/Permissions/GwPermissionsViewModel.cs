/*
 * Composite widget that combines internal and external permissions for Gw. Initialize adds only
 * the internal child. ApplyContext adds the external child for APPOINTMENT objects, gives itself
 * and both children the same IsUserSensitive visibility condition, and makes the internal part
 * read-only when ExchangeIsActive. All of this happens before base.ApplyContext, so the children
 * are configured before they receive the context.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class GwPermissionsViewModel : CompositeWidgetViewModel, IPermissionsViewModel
    {
        private readonly GwInternalPermissionsViewModel _internalPermissionsViewModel;
        private readonly ExternalPermissionsViewModel _externalPermissionsViewModel;

        public GwPermissionsViewModel(GwInternalPermissionsViewModel internalPermissionsViewModel, ExternalPermissionsViewModel externalPermissionsViewModel) {
            _internalPermissionsViewModel = internalPermissionsViewModel;
            _externalPermissionsViewModel = externalPermissionsViewModel;
        }

        public override void Initialize() {
            base.Initialize();

            AddChildWidget(_internalPermissionsViewModel);
        }

        public override async Task ApplyContext(IContext context) {
            ICoreDataObject coreDataObject = null;
            if (context.TryGetPrimary(out DataObjectContextItem dataObjectContextItem)) {
                coreDataObject = dataObjectContextItem.DataObject;
            }

            if (coreDataObject != null) {
                // Each lambda captures coreDataObject and is evaluated whenever visibility is
                // computed, so it reads the definition's current IsUserSensitive. Every
                // ApplyContext call adds the conditions again.
                VisibilityAggregator.AddConditionFunc(() => coreDataObject.ObjectTypeDefinition.IsUserSensitive);
                _internalPermissionsViewModel.SetVisibilityCondition(() => coreDataObject.ObjectTypeDefinition.IsUserSensitive);
                _externalPermissionsViewModel.SetVisibilityCondition(() => coreDataObject.ObjectTypeDefinition.IsUserSensitive);

                // The name is cast to string and compared exactly, so the check is case-sensitive.
                if ((string)coreDataObject.ObjectTypeName == "APPOINTMENT") {
                    AddChildWidget(_externalPermissionsViewModel);
                }

                if (coreDataObject.ObjectTypeDefinition.ExchangeIsActive) {
                    // Readonly is only ever set to true here and is never reset to false in this
                    // class, so it stays read-only through later contexts.
                    _internalPermissionsViewModel.Readonly = true;
                }
            }

            await base.ApplyContext(context);
        }
    }
}
