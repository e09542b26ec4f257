/*
 * Supplies the choices for an address's standard-address index. A company address gets two
 * entries, "0" and "1"; any other address gets three, "0" to "2". Display texts come from the
 * app-specific strings through the virtual GetDisplayValue. Subclasses declare Dependencies. When
 * those change, OnDependenciesChanged raises Changed so that consumers can ask GetSuggestions
 * again and pick up a switch between company and contact.
 */
using System;
using System.Runtime.CompilerServices;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.DSL.Model;
using XRM_ObjectNames = LorleRix.DomainEntity.ObjectTypeNames;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    public abstract class AddressStandardAddressSuggestionProviderBase : SuggestionProviderBase
    {
        private readonly IAppSpecificStrings _appSpecificStrings;

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Address;

        public override FieldName FieldName => FieldNames.Address.StandardAddressIndex;

        public override bool CustomValueAllowed => false;

        /// <summary>
        /// Built anew on every read, so the display texts are read from the strings at the moment
        /// suggestions are requested.
        /// </summary>
        private PossibleValues CompanySuggestions
        {
            get
            {
                return new PossibleValues(
                        new[]
                        {
                            new PossibleValue("0", GetDisplayValue(0)),
                            new PossibleValue("1", GetDisplayValue(1))
                        }
                    );
            }
        }

        private PossibleValues ContactSuggestions
        {
            get
            {
                return new PossibleValues(
                        new[]
                        {
                            new PossibleValue("0", GetDisplayValue(0)),
                            new PossibleValue("1", GetDisplayValue(1)),
                            new PossibleValue("2", GetDisplayValue(2))
                        }
                    );
            }
        }

        protected AddressStandardAddressSuggestionProviderBase(IAppSpecificStrings appSpecificStrings)
        {
            _appSpecificStrings = appSpecificStrings;
        }

        /// <summary>
        /// Maps an index to its display text. Any index other than 0, 1 or 2 yields an empty
        /// string. Subclasses may override it to supply other texts for the same stored values.
        /// </summary>
        protected virtual string GetDisplayValue(int index)
        {
            switch (index)
            {
                case 0:
                    return _appSpecificStrings.AddressStandardAddress0DisplayValue;

                case 1:
                    return _appSpecificStrings.AddressStandardAddress1DisplayValue;

                case 2:
                    return _appSpecificStrings.AddressStandardAddress2DisplayValue;
            }

            return string.Empty;
        }

        public override event EventHandler Changed;

        /// <summary>
        /// Passes a dependency change on as Changed with empty arguments. The null-conditional call
        /// makes this a no-op when nobody is subscribed.
        /// </summary>
        public override void OnDependenciesChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            return PossibleValueCardinality.One;
        }

        public override IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {

            // The address type is derived from the dependent fields. Any result other than
            // Company, including one where the type cannot be told, falls through to the three
            // contact entries.
            if (AddressUtil.GetAddressType(dependentFields) == AddressUtil.AddressType.Company)
            {
                return CompanySuggestions;
            }

            return ContactSuggestions;
        }

    }
}
