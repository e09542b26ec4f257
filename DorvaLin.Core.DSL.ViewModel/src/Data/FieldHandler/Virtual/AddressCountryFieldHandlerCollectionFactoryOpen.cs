/*
 * Replaces the possible values of each indexed Address country field on the Open backend with one
 * entry per country in the repository, storing the ISO code and showing the name. Whatever values
 * the definition held before are discarded. Selection is limited to one value. As in the Gw
 * factory, one handler is created per field index and shares the repository.
 */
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
    [VirtualFieldHandlerCollectionFactory(Backend = XrmBackend.Open)]
    public class AddressCountryFieldHandlerCollectionFactoryOpen : IndexedVirtualFieldHandlerCollectionFactoryBase
    {
        private readonly ICountryRepository _countryRepository;

        protected override IndexedFieldName IndexedFieldName => FieldNames.Address.Country;

        public AddressCountryFieldHandlerCollectionFactoryOpen(ICountryRepository countryRepository)
        {
            _countryRepository = countryRepository;
        }

        protected override IVirtualFieldHandler CreateFieldHandler(int fieldIndex)
        {
            FieldName ownFieldName = this.IndexedFieldName.Index(fieldIndex);
            return new AddressCountryFieldHandlerOpen(_countryRepository, ownFieldName);
        }

        internal class AddressCountryFieldHandlerOpen : DatabaseExtendingFieldHandler
        {
            private readonly ICountryRepository _countryRepository;

            public AddressCountryFieldHandlerOpen(ICountryRepository countryRepository, FieldName fieldName)
                : base(ObjectTypeNames.Address, fieldName)
            {
                _countryRepository = countryRepository;
            }

            public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
            {
                // No sorting is applied here, so entries keep the order of the repository's
                // Countries sequence; Select is deferred until PossibleValues enumerates it.
                IEnumerable<PossibleValue> countryPossibleValues = _countryRepository.Countries
                    .Select(pair => new PossibleValue(pair.IsoCode, pair.Name, null, null));
                fieldDefinition.PossibleValues = new PossibleValues(countryPossibleValues);
                // The cardinality is set explicitly, so the field accepts a single country
                // regardless of what the source definition said.
                fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
            }
        }
    }
}
