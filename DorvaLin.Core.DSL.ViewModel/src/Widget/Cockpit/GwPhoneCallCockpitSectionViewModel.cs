/*
 * Provides a phone-call cockpit section whose open filter keeps calls whose state field equals the
 * database value found at a fixed position in that field's possible values.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Team;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    public sealed class GwPhoneCallCockpitSectionViewModel : PhoneCallCockpitSectionViewModelBase
    {
        /// <summary>
        /// A position in the state field's possible-values list, not a stored value; the stored
        /// value is looked up each time the filter is built.
        /// </summary>
        private const int STATUS_INDEX_PENDING = 4;

        public GwPhoneCallCockpitSectionViewModel(
            string mainTitle,
            ISettings settings,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ITeamFilterFactory teamFilterFactory)
            : base(mainTitle, settings, objectTypeDefinitionRepository, teamFilterFactory)
        {
        }


        protected override IQueryFilter CreateOnlyOpenQueryFilter()
        {
            return new StringComparisonFilter(FieldNames.PhoneCall.State, ComparisonOperator.Equal, GetPendingPhoneCallStatus());
        }

        private string GetPendingPhoneCallStatus()
        {
            // If any step yields null (no type definition, no possible values, no entry at that
            // index), the result falls back to string.Empty and the filter compares against that.
            return MainObjectTypeDefinition?.Fields[FieldNames.PhoneCall.State].PossibleValues?.GetByIndex(STATUS_INDEX_PENDING)?.GetDatabaseValue<string>() 
                   ?? string.Empty;
        }
    }
}
