/*
 * Gives each indexed Address country field on the Gw backend a value list in which every stored
 * ISO code keeps its database value but shows a country name looked up in the repository. The list
 * is sorted by that display text. The factory makes one handler per field index, passing it the
 * shared repository and its own indexed field name. The handler's ExtendFieldDefinition builds the
 * new list from the definition's existing values. A code the repository cannot resolve shows the
 * code itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandlerCollectionFactory(Backend = XrmBackend.Gw)]
    public class AddressCountryFieldHandlerCollectionFactoryGw : IndexedVirtualFieldHandlerCollectionFactoryBase
    {
        private readonly ICountryRepository _countryRepository;

        protected override IndexedFieldName IndexedFieldName => FieldNames.Address.Country;

        public AddressCountryFieldHandlerCollectionFactoryGw(ICountryRepository countryRepository)
        {
            _countryRepository = countryRepository;
        }

        /// <summary>
        /// Each index gets its own handler bound to IndexedFieldName.Index(fieldIndex), so handlers
        /// for different indexes share only the repository.
        /// </summary>
        protected override IVirtualFieldHandler CreateFieldHandler(int fieldIndex)
        {
            FieldName ownFieldName = this.IndexedFieldName.Index(fieldIndex);
            return new AddressCountryFieldHandlerGw(_countryRepository, ownFieldName);
        }

        internal class AddressCountryFieldHandlerGw : DatabaseExtendingFieldHandler
        {
            private readonly ICountryRepository _countryRepository;

            public AddressCountryFieldHandlerGw(ICountryRepository countryRepository, FieldName fieldName)
                : base(ObjectTypeNames.Address, fieldName)
            {
                _countryRepository = countryRepository;
            }

            public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
            {
                IPossibleValueCollection originalPossibleValues = fieldDefinition.PossibleValues;
                // A field with no possible values has nothing to translate, so the definition is
                // left as it is.
                if (originalPossibleValues == null)
                {
                    return;
                }

                // Sorting runs on the translated display values, so the order is by country name
                // in the current culture, ignoring case, not by ISO code. Both the iterator and
                // OrderBy are deferred, so repository lookups happen only when the result is
                // enumerated.
                IOrderedEnumerable<IPossibleValue> sortedPossibleValues = GetTranslatedCountryPossibleValues(originalPossibleValues)
                    .OrderBy(possibleValue => possibleValue.GetDisplayValue<string>(), StringComparer.CurrentCultureIgnoreCase);
                fieldDefinition.PossibleValues = new PossibleValues(sortedPossibleValues);
            }

            private IEnumerable<IPossibleValue> GetTranslatedCountryPossibleValues(IPossibleValueCollection originalPossibleValues)
            {
                foreach (IPossibleValue possibleValue in originalPossibleValues)
                {
                    string isoCode = possibleValue.GetDatabaseValue<string>();
                    string countryName = GetCountryName(isoCode);
                    // The database value stays the original ISO code, so stored data and filters
                    // keep matching; only the shown text changes.
                    yield return new PossibleValue(isoCode, countryName, null, null);
                }
            }

            private string GetCountryName(string isoCode)
            {
                // An unknown code falls back to itself, so an entry for "XX" with no repository
                // match is still listed, showing "XX".
                if (!_countryRepository.TryGetCountryNameFromIsoCode(isoCode, out string countryName))
                {
                    return isoCode;
                }

                return countryName;
            }
        }
    }
}
