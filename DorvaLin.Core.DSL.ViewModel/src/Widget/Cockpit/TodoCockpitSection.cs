using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Team;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Cockpit
{
	public class TodoCockpitSection : CockpitSectionViewModel
	{
		private readonly CockpitSectionOptionViewModel _onlyActiveOption;

		private const string ONLY_ACTIVE_OPTION_KEY = "onlyactive";

		public TodoCockpitSection(string mainTitle, ISettings settings, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ITeamFilterFactory teamFilterFactory)
			: base((ObjectTypeName)"TODO", mainTitle, settings, objectTypeDefinitionRepository, teamFilterFactory)
		{
			_onlyActiveOption = new CockpitSectionOptionViewModel(
				ONLY_ACTIVE_OPTION_KEY,
				MainObjectTypeName,
				Strings.SettingsCockiptAvailabilityOnlyOpen,
				settings);

			SubOptionList.Add(_onlyActiveOption);
		}

		public async override Task<IDataObjectList> LoadMainData(DateTime intervalStartTime, DateTime intervalEndTime, int limit, List<FieldName> requiredFields, IBackend backend)
		{
			// The team filter comes from the base class, limit is passed as the page size, and
			// only requiredFields are fetched.
			var query = new LorleRix.DomainEntity.Query.Query
			{
				Filter = CreateQueryFiter(intervalStartTime, intervalEndTime),
				TeamFilter = CreateTeamFilter()
			};
			var mainDataObjectList = 
				await backend.GetDataObjectList(
					MainObjectTypeName, 
					query, 
					entriesPerPage: limit, 
					fields: requiredFields);

			return mainDataObjectList;
		}

		private IQueryFilter CreateQueryFiter(DateTime intervalStartTime, DateTime intervalEndTime)
		{
			IQueryFilter queryFilter;

			// The option is read on every load, so toggling it takes effect at the next
			// LoadMainData call.
			if (_onlyActiveOption.IsActive)
			{
				queryFilter = new LogicFilter(
					LogicFilterType.And,
					CreateTimeCriteria(intervalStartTime, intervalEndTime),
					CreateOnlyOpenCriteria());
			}
			else
			{
				queryFilter = CreateTimeCriteria(intervalStartTime, intervalEndTime);
			}

			return queryFilter;
		}

		private static IQueryFilter CreateOnlyOpenCriteria()
		{
			// An entry at 100 is excluded and one at 99 is kept, so only entries that are not
			// fully worked count as open.
			return new LorleRix.DomainEntity.Query.ComparisonFilter.LongComparisonFilter(
				(FieldName)"WORKINGPERCENT",
				ComparisonOperator.LessThan,
				100);
		}
	}
}
