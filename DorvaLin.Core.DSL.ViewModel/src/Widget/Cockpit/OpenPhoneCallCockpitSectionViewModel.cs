/*
 * Provides a phone-call cockpit section whose open filter matches records whose status field holds
 * a fixed text.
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
    public sealed class OpenPhoneCallCockpitSectionViewModel : PhoneCallCockpitSectionViewModelBase
    {
        /// <summary>
        /// The field name and the value are literal strings and are not read from the type
        /// definition; the name is cast to FieldName for the filter.
        /// </summary>
        private const string STATUS_FIELD = "STATUS";
        private const string STATUS_OPEN = "open";

        public OpenPhoneCallCockpitSectionViewModel
        (
            string mainTitle,
            ISettings settings,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, 
            ITeamFilterFactory teamFilterFactory)
            : base(mainTitle, settings, objectTypeDefinitionRepository, teamFilterFactory)
        {
        }

        protected override IQueryFilter CreateOnlyOpenQueryFilter()
        {
            // Tests equality with the literal value, so a record matches only when its stored
            // status is exactly this text.
            return new StringComparisonFilter((FieldName)STATUS_FIELD, ComparisonOperator.Equal, STATUS_OPEN);
        }
    }
}
