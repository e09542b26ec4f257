/*
 * For the Open backend, restricts the stored Status field of PhoneCall to open, proceeded or
 * not_proceeded, each with a localized label.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Resource.Strings;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class PhoneCallStatusFieldHandlerOpen : DatabaseExtendingFieldHandler
    {
        /// <summary>
        /// These are public because PhoneCallStateFieldHandlerOpen matches on proceeded and
        /// not_proceeded when deriving a state. It also writes open for pending or unknown states.
        /// </summary>
        public const string StatusOpen = "open";
        public const string StatusProceeded = "proceeded";
        public const string StatusNotProceeded = "not_proceeded";

        public PhoneCallStatusFieldHandlerOpen() : base(ObjectTypeNames.PhoneCall, FieldNames.PhoneCall.Status){}

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // Cardinality is One here, unlike the ZeroToOne used for the direction and state
            // fields.
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
            fieldDefinition.PossibleValues = new PossibleValues(CreatePossibleValues());
        }

        private IEnumerable<IPossibleValue> CreatePossibleValues()
        {
            yield return new PossibleValue(StatusOpen, Strings.PhoneCallStatusOpen, null, null);
            yield return new PossibleValue(StatusProceeded, Strings.PhoneCallStatusProceeded, null, null);
            yield return new PossibleValue(StatusNotProceeded, Strings.PhoneCallStatusNotProceeded, null, null);
        }
    }
}
