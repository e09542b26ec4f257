/*
 * Adds a virtual single-choice STATE field to GWPHONECALL on the local backend. Each choice stands
 * for a pair of stored DIRECTION and STATUS values. Reading the field maps the stored pair to a
 * choice key, and writing it maps a key back to the pair. Both directions fall back to the first
 * table entry when nothing matches. ExtendFieldDefinition publishes the same table as the field's
 * possible values with their localized labels.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// This virtual field handler creates an additional selectable STATE field on local backend.
    /// </summary>
    [VirtualFieldHandler(Backend = XrmBackend.Local)]
    public class PhonecallStatusFieldHandlerOpen : VirtualFieldHandler<string>
    {
        private const string GO_IN = "go_in";
        private const string GO_OUT = "go_out";
        private const string PROCEEDED = "proceeded";
        private const string NOT_PROCEEDED = "not_proceeded";
        private const string OPEN = "open";

        private const string FIELDNAME_DIRECTION = "DIRECTION";
        private const string FIELDNAME_STATUS = "STATUS";

        /// <summary>
        /// Five entries, each a key and its stored direction and status. The order matters: the
        /// first entry is the fallback for both reading and writing, and the possible values are
        /// listed in this order.
        /// </summary>
        private readonly IList<PhoneCallStatus> _states = new[]
        {
            new PhoneCallStatus("pending_call",  GO_OUT,  OPEN,         Strings.PhoneCallStatusPending),
            new PhoneCallStatus("missed_call",   GO_IN,   NOT_PROCEEDED,Strings.PhoneCallStatusMissed),
            new PhoneCallStatus("number_dialed", GO_OUT,  NOT_PROCEEDED,Strings.PhoneCallStatusCalledNumber),
            new PhoneCallStatus("answered_call", GO_IN, PROCEEDED,      Strings.PhoneCallStatusAnswered),
            new PhoneCallStatus("finished_call", GO_OUT,  PROCEEDED,    Strings.PhoneCallStatusCompleted)
        };

        private PhoneCallStatus DefaultState => _states[0];

        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"GWPHONECALL";

        public override FieldName FieldName => (FieldName)"STATE";

        public override FieldInputState? InputStateOverride => null;

        /// <summary>
        /// Declares STATUS and DIRECTION as the stored fields this virtual value is computed from
        /// and written to.
        /// </summary>
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FIELDNAME_DIRECTION, FIELDNAME_STATUS);

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            var possibleValues = _states.Select(state => new PossibleValue(key: state.Key, displayValue: state.DisplayValue));
            fieldDefinition.PossibleValues = new PossibleValues(possibleValues);
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
            fieldDefinition.DisplayName = Strings.PhoneCallFieldCaptionState;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var status = dependentFields.GetValue<string>(FIELDNAME_STATUS);
            var direction = dependentFields.GetValue<string>(FIELDNAME_DIRECTION);

            // Example: STATUS "proceeded" with DIRECTION "go_in" gives "answered_call". A pair
            // that is not in the table, such as "go_in" with "open", gives "pending_call".
            var state = _states.FirstOrDefault(s => s.Status == status && s.Direction == direction) ?? DefaultState;

            return state?.Key;
        }

        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
        {
            // An unknown or null key falls back to the default entry, so the stored fields become
            // "go_out" and "open".
            var state = _states.FirstOrDefault(s => s.Key == value) ?? DefaultState;

            dependentFields.SetValue(FIELDNAME_DIRECTION, state.Direction);
            dependentFields.SetValue(FIELDNAME_STATUS, state.Status);
        }

        private sealed class PhoneCallStatus
        {
            public readonly string Key;
            public readonly string Direction;
            public readonly string Status;
            public readonly string DisplayValue;

            public PhoneCallStatus(string key, string direction, string status, string displayValue)
            {
                Key = key;
                Direction = direction;
                Status = status;
                DisplayValue = displayValue;
            }
        }
    }
}
