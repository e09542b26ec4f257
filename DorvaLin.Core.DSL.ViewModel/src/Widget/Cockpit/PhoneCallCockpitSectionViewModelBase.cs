/*
 * Serves as the shared base for phone-call cockpit sections. It fixes the object type to phone
 * calls, adds an "only open" sub-option stored in settings, and loads calls within a time interval
 * through the backend. Subclasses supply only the filter that marks a call as open, which is
 * combined with the time filter by AND when the option is on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Team;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
    public abstract class PhoneCallCockpitSectionViewModelBase : CockpitSectionViewModel
    {
        private const string ONLY_OPEN_OPTION_KEY = "onlyopen";

        /// <summary>
        /// Its IsActive state decides, on each load, whether the open filter is added.
        /// </summary>
        private readonly CockpitSectionOptionViewModel _onlyOpenOption;


        protected PhoneCallCockpitSectionViewModelBase(
            string mainTitle,
            ISettings settings,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ITeamFilterFactory teamFilterFactory)
            : base(ObjectTypeNames.PhoneCall, mainTitle, settings, objectTypeDefinitionRepository, teamFilterFactory)
        {
            // The option is keyed by the option key together with the main object type name, so
            // the setting is tied to the phone-call type.
            _onlyOpenOption = new CockpitSectionOptionViewModel(ONLY_OPEN_OPTION_KEY, MainObjectTypeName, Strings.SettingsCockiptAvailabilityOnlyOpen, settings);
            // Adding it to SubOptions makes it part of the section's option list.
            SubOptions.Add(_onlyOpenOption);
        }

        public override async Task<IDataObjectList> LoadMainData(DateTime intervalStartTime, DateTime intervalEndTime, int limit,
            List<FieldName> requiredFields, IBackend backend)
        {
            // The query combines the interval filter with the team filter built by the base
            // section.
            var query = new Query
            {
                Filter = CreateQueryFilter(intervalStartTime, intervalEndTime),
                TeamFilter = CreateTeamFilter()
            };
            // Passes limit and requiredFields through and returns the list unchanged.
            var dataObjectList = await backend.GetDataObjectList(MainObjectTypeName, query, "", null, 1, limit, requiredFields, false, false);
            return dataObjectList;
        }

        protected abstract IQueryFilter CreateOnlyOpenQueryFilter();

        private IQueryFilter CreateQueryFilter(DateTime intervalStartTime, DateTime intervalEndTime)
        {
            // With the option off, only the time window applies.
            if (!_onlyOpenOption.IsActive)
            {
                return CreateTimeCriteria(intervalStartTime, intervalEndTime);
            }

            // Both filters must match, so a call shows up only if it lies in the interval and
            // passes the subclass's open test.
            return new LogicFilter(LogicFilterType.And, 
                CreateTimeCriteria(intervalStartTime, intervalEndTime),
                CreateOnlyOpenQueryFilter()
                );
        }
    }
}
