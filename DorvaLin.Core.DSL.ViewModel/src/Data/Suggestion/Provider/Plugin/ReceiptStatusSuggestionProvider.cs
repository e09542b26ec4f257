/*
 * Offers a fixed pair of receipt statuses, open and closed, each pairing a stored code with a
 * localized label, of which exactly one is chosen; the base class serves this list.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    [SuggestionProvider]
    public class ReceiptStatusSuggestionProvider : StaticCustomSuggestionProviderBase
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Receipt;

        public override FieldName FieldName => FieldNames.Receipt.Status;

        protected override PossibleValueCardinality Cardinality => PossibleValueCardinality.One;

        /// <summary>
        /// Built once per instance during construction, so the labels come from the resource
        /// strings as they read at that moment.
        /// </summary>
        protected override PossibleValues PossibleValues { get; } = new PossibleValues(new[] { new PossibleValue("STATUSOPEN", Strings.ReceiptStatusOpen), new PossibleValue("STATUSCLOSED", Strings.ReceiptStatusClosed) });
    }
}
