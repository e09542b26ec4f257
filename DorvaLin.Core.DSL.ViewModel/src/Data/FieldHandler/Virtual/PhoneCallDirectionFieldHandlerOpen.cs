/*
 * For the Open backend, turns the stored Direction field of PhoneCall into a choice of at most one
 * of two values, go_in or go_out, each with a localized label.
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
    public class PhoneCallDirectionFieldHandlerOpen : DatabaseExtendingFieldHandler
    {
        /// <summary>
        /// These are public so that PhoneCallStateFieldHandlerOpen can match and write these exact
        /// strings. Changing them changes what that handler reads and writes.
        /// </summary>
        public const string DirectionIn = "go_in";
        public const string DirectionOut = "go_out";

        public PhoneCallDirectionFieldHandlerOpen() : base(ObjectTypeNames.PhoneCall, FieldNames.PhoneCall.Direction) {}

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.ZeroToOne;
            fieldDefinition.PossibleValues = new PossibleValues(CreatePossibleValues());
        }

        private IEnumerable<IPossibleValue> CreatePossibleValues()
        {
            yield return new PossibleValue(DirectionIn, Strings.PhoneCallDirectionIn, null, null);
            yield return new PossibleValue(DirectionOut, Strings.PhoneCallDirectionOut, null, null);
        }
    }
}
