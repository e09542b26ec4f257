/*
 * Supplies the fixed choices for an address's standard-address index field, and the choices depend
 * on whether the address is a company. Companies get the values 0 and 1, while contact persons get
 * 0, 1 and 2, each paired with its app-specific display text. ISCOMPANY is declared as the
 * dependent field that GetSuggestions reads. Exactly one value may be chosen, and custom values
 * are refused.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    [SuggestionProvider]
    public class AddressStandardAddressSuggestionProvider : ISuggestionProvider
    {
        [NotNull]
        private readonly IAppSpecificStrings _appSpecificStrings;

        /// <summary>
        /// Both lists are built anew on every access, so the display texts are read from the
        /// app-specific strings each time.
        /// </summary>
        private SelectionValueListFieldType.PossibleValues CompanySuggestions => new SelectionValueListFieldType.PossibleValues(new[] { new SelectionValueListFieldType.PossibleValue("0", _appSpecificStrings.AddressStandardAddress0DisplayValue), new SelectionValueListFieldType.PossibleValue("1", _appSpecificStrings.AddressStandardAddress1DisplayValue) });
        private SelectionValueListFieldType.PossibleValues ContactSuggestions => new SelectionValueListFieldType.PossibleValues(new[] { new SelectionValueListFieldType.PossibleValue("0", _appSpecificStrings.AddressStandardAddress0DisplayValue), new SelectionValueListFieldType.PossibleValue("1", _appSpecificStrings.AddressStandardAddress1DisplayValue), new SelectionValueListFieldType.PossibleValue("2", _appSpecificStrings.AddressStandardAddress2DisplayValue) });

        public ObjectTypeName ObjectTypeName => ObjectTypeNames.Address;

        public FieldName FieldName => FieldNames.Address.StandardAddressIndex;

        public SelectionValueListFieldType.PossibleValueCardinality Cardinality => SelectionValueListFieldType.PossibleValueCardinality.One;

        public bool CustomValueAllowed => false;

        public IEnumerable<FieldName> DependentFieldNames => new FieldName[] { "ISCOMPANY" };

        public AddressStandardAddressSuggestionProvider(IAppSpecificStrings appSpecificStrings)
        {
            _appSpecificStrings = appSpecificStrings;
        }

        public SelectionValueListFieldType.IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            // A null or missing ISCOMPANY counts as a contact person, so three choices are
            // offered.
            var isCompany = dependentFields.GetValue<bool?>("ISCOMPANY") == true;
            return isCompany ? CompanySuggestions : ContactSuggestions;
        }
    }
}
