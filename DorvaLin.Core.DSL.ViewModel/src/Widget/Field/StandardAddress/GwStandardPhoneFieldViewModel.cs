/*
 * Picks which phone number this field shows through an extra step. The widget definition's kind
 * chooses slot 1, 2 or 3 of the StandardPhoneIndex fields, and the integer in that slot selects
 * the Phone field of the data object. The base class receives that target through GetTargetField
 * and the dependency list through GetDependentFieldNames. Tapping asks for confirmation in a
 * dialog, then calls the shown value through the phone call service.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.StandardAddress
{
    public class GwStandardPhoneFieldViewModel
        : StandardAddressFieldViewModelBase<IStandardPhoneFieldWidgetDefinition>
    {
        private readonly IPhoneCallService _phoneCallService;
        private readonly IDialogManager _dialogManager;
        protected override ScriptableProperty<ColorProperty> DefinitionValueColorProperty
        {
            get { return Definition.Color; }
        }
        public override bool Tappable
        {
            get { return _phoneCallService.CanMakePhoneCall; }
        }
        public override IAsyncCommand TapCommand
        {
            // Each read of this property builds a new AsyncCommand around DialNumberAsync.
            get { return new AsyncCommand(DialNumberAsync); }
        }

        public GwStandardPhoneFieldViewModel(IMainThreadDispatcher mainThreadDispatcher, IScriptEvaluatorFactory scriptEvaluatorFactory, IImageProviders imageProviders, IPhoneCallService phoneCallService, IDialogManager dialogManager)
            : base(mainThreadDispatcher, scriptEvaluatorFactory, imageProviders)
        {
            _phoneCallService = phoneCallService;
            _dialogManager = dialogManager;
        }

        protected override IEnumerable<FieldName> GetDependentFieldNames()
        {
            // Only the StandardPhoneIndex slot is reported as a dependency, not the Phone field it
            // points to.
            yield return
                FieldNames.Address.StandardPhoneIndex.Index(GetStandardPhoneFieldIndex());
        }

        protected override ICoreField GetTargetField()
        {
            var standardPhoneIndex = GetStandardPhoneIndex();
            // A missing index, or a value of 0 or below, means there is no phone to show, so no
            // target field is returned.
            if (standardPhoneIndex == null || standardPhoneIndex.Value <= 0)
                return null;
            // Example: kind StandardPhone2 reads StandardPhoneIndex slot 2; if it holds 4, the
            // target is Phone field 4.
            return DataObject[FieldNames.Address.Phone.Index(standardPhoneIndex.Value)];
        }

        private int? GetStandardPhoneIndex()
        {
            var standardPhoneFieldIndex = GetStandardPhoneFieldIndex();
            return DataObject[FieldNames.Address.StandardPhoneIndex.Index(standardPhoneFieldIndex)].GetValue<int?>();
        }

        private int GetStandardPhoneFieldIndex()
        {
            // Any kind other than StandardPhone2 or StandardPhone3 falls through to slot 1.
            switch (Definition.Kind)
            {
                case StandardPhoneFieldKind.StandardPhone2:
                    return 2;
                case StandardPhoneFieldKind.StandardPhone3:
                    return 3;

                // Phone1
                default:
                    return 1;
            }
        }

        private async Task DialNumberAsync()
        {
            // Checks again when the command runs, so nothing happens if calling is unavailable or
            // the field is empty.
            if (!Tappable || !HasValue)
                return;

            // The target field name goes to the confirmation, along with the data object.
            var confirmed = await AddressUtil.ConfirmToMakePhoneCallAsync(_dialogManager, DataObject, TargetFieldName);
            if (!confirmed)
                return;

            // Dials the displayed string value, passing the data object along with it.
            await _phoneCallService.CallAsync(StringValue, DataObject);
        }
    }
}
