/*
 * For the Open backend, exposes a virtual State field on PhoneCall that combines the stored Status
 * and Direction fields into one of five states. GetValue maps the pair to a state, and SetValue
 * splits a state back into a pair. Both use the public constants of the Status and Direction
 * handlers, so all three handlers agree on the same strings.
 */
using System.Collections.Generic;
using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class PhoneCallStateFieldHandlerOpen : VirtualFieldHandler<string>
    {
        /// <summary>
        /// These are the state keys offered as possible values and returned by GetValue.
        /// </summary>
        private const string STATE_PENDING = "pending_call";
        private const string STATE_MISSED = "missed_call";
        private const string STATE_DIALED = "number_dialed";
        private const string STATE_ANSWERED = "answered_call";
        private const string STATE_FINISHED = "finished_call";
        
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.PhoneCall;
        public override FieldName FieldName => FieldNames.PhoneCall.State;

        public override DependentDataReferences Dependencies { get; } =
            DependentDataReferences.WithFields(FieldNames.PhoneCall.Direction, FieldNames.PhoneCall.Status);

        public override FieldInputState? InputStateOverride { get; } = null;

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.ZeroToOne;
            fieldDefinition.DisplayName = Strings.PhoneCallFieldCaptionState;
            fieldDefinition.PossibleValues = new PossibleValues(CreatePossibleValues());
        }

        private IEnumerable<IPossibleValue> CreatePossibleValues()
        {
            yield return new PossibleValue(STATE_PENDING, Strings.PhoneCallStatePending, null, null);
            yield return new PossibleValue(STATE_MISSED, Strings.PhoneCallStateMissed, null, null);
            yield return new PossibleValue(STATE_DIALED, Strings.PhoneCallStateCalledNumber, null, null);
            yield return new PossibleValue(STATE_ANSWERED, Strings.PhoneCallStateAnswered, null, null);
            yield return new PossibleValue(STATE_FINISHED, Strings.PhoneCallStateCompleted, null, null);
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // Either value may be null or unexpected. Any pair not matched below falls through to
            // pending.
            var status = dependentFields.GetValue<string>(FieldNames.PhoneCall.Status);
            var direction = dependentFields.GetValue<string>(FieldNames.PhoneCall.Direction);

            // not_proceeded with go_in gives missed_call, and with go_out gives number_dialed.
            // proceeded with go_in gives answered_call, and with go_out gives finished_call.
            // Status open, a null status, or any other direction ends at pending_call.
            switch (status)
            {
                case PhoneCallStatusFieldHandlerOpen.StatusNotProceeded:
                    switch (direction)
                    {
                        case PhoneCallDirectionFieldHandlerOpen.DirectionIn:
                            return STATE_MISSED;
                        case PhoneCallDirectionFieldHandlerOpen.DirectionOut:
                            return STATE_DIALED;
                    }
                    break;
                case PhoneCallStatusFieldHandlerOpen.StatusProceeded:
                    switch (direction)
                    {
                        case PhoneCallDirectionFieldHandlerOpen.DirectionIn:
                            return STATE_ANSWERED;
                        case PhoneCallDirectionFieldHandlerOpen.DirectionOut:
                            return STATE_FINISHED;
                    }
                    break;
            }
            
            // For example, status "open" with direction "go_in" reaches here and yields
            // pending_call.
            return STATE_PENDING;
        }

        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
        {
            // This is the inverse of GetValue: each non-pending state maps to exactly the pair
            // that GetValue turns back into it. pending_call, null and any unknown value become
            // open with go_out, which GetValue reads as pending again. As a result, an incoming
            // pending call becomes outgoing when written.
            var (status, direction) = value switch
            {
                STATE_MISSED => (PhoneCallStatusFieldHandlerOpen.StatusNotProceeded, PhoneCallDirectionFieldHandlerOpen.DirectionIn),
                STATE_DIALED => (PhoneCallStatusFieldHandlerOpen.StatusNotProceeded, PhoneCallDirectionFieldHandlerOpen.DirectionOut),
                STATE_ANSWERED => (PhoneCallStatusFieldHandlerOpen.StatusProceeded, PhoneCallDirectionFieldHandlerOpen.DirectionIn),
                STATE_FINISHED => (PhoneCallStatusFieldHandlerOpen.StatusProceeded, PhoneCallDirectionFieldHandlerOpen.DirectionOut),
                _ => (PhoneCallStatusFieldHandlerOpen.StatusOpen, PhoneCallDirectionFieldHandlerOpen.DirectionOut)
            };
            // Both dependent fields are written on every set, even when one already holds the
            // target value.
            dependentFields.SetValue(FieldNames.PhoneCall.Direction, direction);
            dependentFields.SetValue(FieldNames.PhoneCall.Status, status);
        }
    }
}
