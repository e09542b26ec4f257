/*
 * Offers the choices for the address GENDER field on the Open backend. It takes them from the
 * field definition. Entries whose database value matches the fixed constant are dropped unless the
 * session's general address settings turn on UseGenderDiverse. The list does not depend on other
 * fields, and no change notification is ever sent, so the result changes only with the field
 * definition or the setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using VelreRa.Util;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.DSL.Model;
using XRM_ObjectNames = LorleRix.DomainEntity.ObjectTypeNames;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    [SuggestionProvider(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
    public class AddressGenderSuggestionProviderOpen : SuggestionProviderBase
    {
        private readonly ISession _session;
        private const string DIVERSE_DATABASE_VALUE = "732590CAE14843349F1DDC32648C4644";

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Address;

        public override FieldName FieldName => new FieldName("GENDER");

        public override bool CustomValueAllowed => false;

        public override DependentDataReferences Dependencies => DependentDataReferences.Empty;

        /// <summary>
        /// The add and remove accessors are empty, so handlers are discarded and Changed can never
        /// fire; this matches the empty Dependencies.
        /// </summary>
        public override event EventHandler Changed
        {
            add { }
            remove { }
        }

        public AddressGenderSuggestionProviderOpen(ISession session)
        {
            _session = session;
        }

        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            return PossibleValueCardinality.One;
        }

        public override IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            IPossibleValueCollection possibleValues = fieldDefinition?.PossibleValues;
            // Null when the field definition or its possible values are null. Otherwise it is a
            // deferred query over the same entries.
            IEnumerable<IPossibleValue> diverseGenderEntries = possibleValues?.Where(p => p.DatabaseValueEquals(DIVERSE_DATABASE_VALUE));

            // A missing address settings object counts as the option being off. A null list makes
            // diverseGenderEntries null too, so the null list is returned as is.
            if (!(_session.Settings.General.Address?.UseGenderDiverse ?? false) && diverseGenderEntries != null)
            {
                // Except is a set operation, so besides removing the matching entries it also
                // yields each remaining entry only once.
                return new PossibleValues(possibleValues.Except(diverseGenderEntries));
            }

            return possibleValues;
        }
    }
}
