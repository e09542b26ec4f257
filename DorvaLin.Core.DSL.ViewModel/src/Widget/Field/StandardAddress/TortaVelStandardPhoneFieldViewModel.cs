using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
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
    // Since Dynamics 365 does not have preferred phone number,
    // We need to implement our own version
    public class TortaVelStandardPhoneFieldViewModel : StandardAddressFieldViewModelBase<IStandardPhoneFieldWidgetDefinition>
    {
        /// <summary>
        /// Each table has one entry per standard address index value, 0 to 2, and every entry must
        /// be positive.
        /// </summary>
        private static readonly int[] DefaultLandlineIndices = { 4, 10, 7 };
        private static readonly int[] DefaultMobileIndices = { 2, 9, 3 };

        private readonly IPhoneCallService _phoneCallService;
        private readonly IDialogManager _dialogManager;

        protected override ScriptableProperty<ColorProperty> DefinitionValueColorProperty => Definition.Color;

        public override bool Tappable => _phoneCallService.CanMakePhoneCall;
        public override IAsyncCommand TapCommand => new AsyncCommand(DialNumberAsync);

        public TortaVelStandardPhoneFieldViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            IImageProviders imageProviders,
            IPhoneCallService phoneCallService,
            IDialogManager dialogManager) : base(mainThreadDispatcher, scriptEvaluatorFactory, imageProviders)
        {
            _phoneCallService = phoneCallService;
            _dialogManager = dialogManager;
        }

        protected override IEnumerable<FieldName> GetDependentFieldNames()
        {
            // These fields drive which phone is chosen, so a change to any of them must refresh
            // this field.
            yield return FieldNames.Address.StandardAddressIndex;
            yield return FieldNames.Address.StandardPhoneIndex.Index(1);
            yield return FieldNames.Address.StandardPhoneIndex.Index(2);

            // Depend on all default phone number fields so that when they changes
            // We can update the mobile?/landline? phone number this field displays
            foreach (var index in GetDefaultPhoneIndices())
            {
                yield return CreatePhoneFieldName(index);
            }
        }

        protected override ICoreField GetTargetField()
        {
            // Only the first non-empty candidate is taken; an explicit choice that is empty falls
            // through to the defaults.
            var targetField = (
                from fieldName in GetPreferredPhoneFieldNames()
                select DataObject[fieldName]).FirstOrDefault(field => !string.IsNullOrEmpty(field.GetValue<string>()));

            // When every candidate is empty, the explicitly chosen field is still returned as the
            // target so the field binds to it, even though it shows no value; without a choice the
            // result stays null.
            if (targetField == null)
            {
                int? standardPhoneIndex = GetStandardPhoneIndex(Definition.Kind);
                if (standardPhoneIndex.HasValue)
                {
                    targetField = DataObject[CreatePhoneFieldName(standardPhoneIndex.Value)];
                }
            }

            return targetField;
        }

        private IEnumerable<FieldName> GetPreferredPhoneFieldNames()
        {
            // 1. The preferred phone field for custom address override everything,
            // Use this field when the index is specified.
            int? standardPhoneIndex = GetStandardPhoneIndex(Definition.Kind);
            // A null index compares false, so only an explicitly chosen positive phone index leads
            // the list; zero or null skips straight to the defaults.
            if (standardPhoneIndex > 0)
            {
                yield return CreatePhoneFieldName(standardPhoneIndex.Value);
            }

            // 2. Use the default phone field pointed by the address standard address index.
            // (If the standard address index is not available, use the 1st default one)
            var preferredPhoneIndex = GetPreferredPhoneIndex();

            // 4. If applicable, use the other standard phone number,  
            // specified (standard address 2 phone index)
            var otherStandardPhoneIndex = GetOtherStandardPhoneIndex();

            // 5. Use rest of the default phone, sort at the end so that the preferred one is first 
            // (excluding #4 from the choices)
            var recommendedIndices = GetDefaultPhoneIndices()
                .OrderByDescending(index => index == preferredPhoneIndex);

            // OrderByDescending is stable, so the preferred index moves first and the rest keep
            // their table order, e.g. mobile with preferred 9 gives 9, 2, 3.
            foreach (int index in recommendedIndices)
            {
                // A default slot already chosen by the other kind of field is skipped, so a mobile
                // field never shows the number picked as landline.
                if (index > 0 && index != otherStandardPhoneIndex)
                {
                    yield return CreatePhoneFieldName(index);
                }
            }
        }

        private int GetPreferredPhoneIndex()
        {
            // The standard address index selects the default slot, e.g. a mobile field with
            // address index 1 prefers phone 9, a landline one phone 10. Null means 0; a value
            // outside 0..2 throws here.
            return GetDefaultPhoneIndices()[GetStandardAddressIndex()];
        }

        private int[] GetDefaultPhoneIndices()
        {
            return Definition.Kind == StandardPhoneFieldKind.StandardPhone2 ? DefaultMobileIndices : DefaultLandlineIndices;
        }

        private int GetStandardAddressIndex()
        {
            return DataObject[FieldNames.Address.StandardAddressIndex].GetValue<int?>() ?? 0;
        }

        private int? GetOtherStandardPhoneIndex()
        {
            var kind = Definition.Kind == StandardPhoneFieldKind.StandardPhone2 ? StandardPhoneFieldKind.StandardPhone1 : StandardPhoneFieldKind.StandardPhone2;
            return GetStandardPhoneIndex(kind);
        }

        private int? GetStandardPhoneIndex(StandardPhoneFieldKind kind)
        {
            // Standard phone index 2 holds the mobile choice and index 1 the landline choice.
            return kind == StandardPhoneFieldKind.StandardPhone2
                ? DataObject[FieldNames.Address.StandardPhoneIndex.Index(2)].GetValue<int?>()
                : DataObject[FieldNames.Address.StandardPhoneIndex.Index(1)].GetValue<int?>();
        }

        private FieldName CreatePhoneFieldName(int index)
        {
            return FieldNames.Address.Phone.Index(index);
        }

        private async Task DialNumberAsync()
        {
            // Tappable is checked again because the service may become unable to call after the
            // command was created; no call is placed unless the user confirms.
            if (Tappable && HasValue && await AddressUtil.ConfirmToMakePhoneCallAsync(_dialogManager, DataObject, TargetFieldName))
                await _phoneCallService.CallAsync(StringValue, DataObject);
        }
    }
}
