/*
 * Field widget for the data object's foreign edit permission. It shows the caption of the matching
 * access right and offers two lock buttons that switch the stored value between All and Private.
 * Initialize fixes the field definition, runs the base initialization, then creates and adds the
 * buttons. UpdateButtonVisibilities reads both button fields, so CreateActionButtons must have run
 * before it. After each value change, only the button that leads to the other state is shown.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using System.Linq;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class ForeignEditPermissionFieldViewModel : SuggestedFieldViewModel
    {
        private readonly IAccessRightRepository _accessRightRepository;

        private FieldActionButtonViewModel _fullAccessActionButtonViewModel;
        private FieldActionButtonViewModel _privateAccessActionButtonViewModel;

        public ForeignEditPermissionFieldViewModel(
            IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager,
            IAccessRightRepository accessRightRepository,
            IValueFormatterService valueFormatterService,
            IDeviceInfoProvider deviceInfoProvider,
            IFeatureSet featureSet) : base(popupViewModelFactory, windowManager, valueFormatterService, deviceInfoProvider, featureSet) {

            _accessRightRepository = accessRightRepository;
        }

        public override void Initialize() {
            // The definition is assigned before base.Initialize() so that the base setup has a
            // definition pointing at the ForeignEditPermission field.
            BaseDefinition = new FieldWidgetDefinition {
                Ref = new FieldProperty(FieldNames.ForeignEditPermission)
            };

            base.Initialize();

            CreateActionButtons();

            // The full-access button is added first and the private-access button second.
            ActionButtons.Add(_fullAccessActionButtonViewModel);
            ActionButtons.Add(_privateAccessActionButtonViewModel);
        }

        public override string StringValue {
            get {
                int foreignEditPermission = DataObject.WrappedDataObject.ForeignEditPermission;
                // Each repository entry's enum is cast to int and compared with the stored
                // integer; the first match wins. When nothing matches, ?. returns null and the
                // field shows no text.
                return _accessRightRepository.ForeignEditPermissions.FirstOrDefault(permission => foreignEditPermission.Equals((int)permission.ForeignEditPermission))?.Caption;
            }
        }

        protected override void OnValueChanged() {
            base.OnValueChanged();
            // The base handles the change first, then the buttons are updated to match the new
            // value.
            UpdateButtonVisibilities();
        }

        protected override string GetFieldCaption() {
            return Strings.ForeignEditPermissionFieldCaption;
        }

        private void UpdateButtonVisibilities() {
            // Only an exact Private value shows the full-access button. Every other stored value,
            // including All and any integer without a matching enum member, shows the
            // private-access button.
            if (DataObject.WrappedDataObject.ForeignEditPermission == (int)ForeignEditPermission.Private) {
                _fullAccessActionButtonViewModel.Visibility = true;
                _privateAccessActionButtonViewModel.Visibility = false;
                return;
            }

            _fullAccessActionButtonViewModel.Visibility = false;
            _privateAccessActionButtonViewModel.Visibility = true;
        }

        private void CreateActionButtons() {
            // The closed-lock icon sets All and the open-lock icon sets Private. Both buttons sit
            // next to the line.
            _fullAccessActionButtonViewModel = new FieldActionButtonViewModel("fieldaction_lock_closed", () => SetForeignEditPermissionTo(ForeignEditPermission.All), ActionButtonType.NextToTheLine);
            _privateAccessActionButtonViewModel = new FieldActionButtonViewModel("fieldaction_lock_open", () => SetForeignEditPermissionTo(ForeignEditPermission.Private), ActionButtonType.NextToTheLine);
        }

        private void SetForeignEditPermissionTo(ForeignEditPermission foreignEditPermission) {
            // The enum is stored as its integer, the same form that StringValue and
            // UpdateButtonVisibilities compare against.
            DataObject.WrappedDataObject.ForeignEditPermission = (int)foreignEditPermission;
        }
    }
}
