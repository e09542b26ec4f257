/*
 * Base for suggestion providers with a fixed choice list. Subclasses supply a cardinality and a
 * value list, and GetCardinality and GetSuggestions return them whatever data object, field
 * definition or dependent fields are passed in. It declares no dependencies and refuses custom
 * values.
 */
using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    public abstract class StaticCustomSuggestionProviderBase : SuggestionProviderBase
    {
        protected abstract PossibleValueCardinality Cardinality { get; }

        protected abstract PossibleValues PossibleValues { get; }

        #region --- SuggestionProviderBase ---

        public override bool CustomValueAllowed
        {
            get { return false; }
        }

        public override DependentDataReferences Dependencies
        {
            get { return DependentDataReferences.Empty; }
        }

        /// <summary>
        /// Subscribers are discarded, since nothing here changes and the event is never raised.
        /// </summary>
        public override event EventHandler Changed
        {
            add { }
            remove { }
        }

        public override PossibleValueCardinality GetCardinality(IDataObject dataObject, IFieldDefinition fieldDefinition, IDependentFields dependentFields)
        {
            return Cardinality;
        }

        public override IPossibleValueCollection GetSuggestions(IDataObject dataObject, IFieldDefinition fieldDefinition,
            IDependentFields dependentFields)
        {
            return PossibleValues;
        }

        #endregion --- SuggestionProviderBase ---
    }
}
