using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using LorleRix.Backend;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    /// <summary>
    /// Builds address birthday queries for a period as SQL-like text with custom functions. When
    /// the period stays inside one calendar year, a single query orders rows by birthday month and
    /// day. When the period crosses into a new year, two queries are joined with UNION: the part up
    /// to December 31 gets priority 1 and the part from January 1 gets priority 2. Ordering by
    /// priority first keeps December birthdays ahead of January ones. Every part filters out
    /// addresses with no birthday and deactivated addresses, then adds the optional search term,
    /// the general filter and the team filter.
    /// </summary>
    public class TortaVelBirthdayListViewModel : BirthdayListViewModel
    {
        /// <summary>
        /// The query column order starts with month and day, so ORDER BY positions 1 and 2 refer to
        /// those values.
        /// </summary>
        protected override IEnumerable<FieldName> TableColumns => new FieldName[]
        {
            FieldNames.Address.Title,
            FieldNames.Address.ChristianName,
            FieldNames.Address.Name,
            FieldNames.Address.Birthday
        };

        public TortaVelBirthdayListViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IDataObjectRepository dataObjectRepository,
            IImageProviders imageProviders,
            IFavorizingHandler favorizingHandler,
            ICommandDefinitionRepository commandDefinitionRepository,
            ICommandHandlerFactory commandHandlerFactory,
            IRadialMenuViewModelFactory radialMenuViewModelFactory,
            IWindowManager windowManager,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IContextItemFactory contextItemFactory,
            IBackend backend,
            IDateTimeInfoProvider dateTimeInfoProvider,
            CommandActionButtonViewModel actionButton,
            IQueryFilterSerializer queryFilterSerializer,
            ITeamFilterSerializer teamFilterSerializer)
            : base(mainThreadDispatcher, dataObjectRepository, imageProviders, favorizingHandler, commandDefinitionRepository,
                  commandHandlerFactory, radialMenuViewModelFactory, windowManager, objectTypeDefinitionRepository, contextItemFactory, backend,
                  dateTimeInfoProvider, actionButton, queryFilterSerializer, teamFilterSerializer)
        {
        }

        protected override string CreateQueryForPeriod(
            IReadOnlyCollection<FieldName> fields, string searchTerm, DateTime start, DateTime end)
        {
            // Only the year values are compared. A period from December into the next January
            // takes the split path.
            return start.Year != end.Year ?
                CreateQueryOverlappingYears(fields, searchTerm, start, end) :
                CreateQueryInsideYear(fields, searchTerm, start, end);
        }

        private string CreateQueryOverlappingYears(
            IReadOnlyCollection<FieldName> fields, string searchTerm, DateTime start, DateTime end)
        {
            var finalFields = GetFields(fields);
            // With the PRIORITY column in front, ORDER BY 1, 2, 3 means priority, month and day.
            // For a December-to-January period, December rows come first even though their month
            // number is higher.
            return "SELECT DISTINCT 1 AS PRIORITY, " + finalFields + " FROM ADDRESS " +
                CreateWhereClause(searchTerm, start, new DateTime(start.Year, 12, 31)) + " " + GetTeamFilterString() +
                " UNION SELECT DISTINCT 2 AS PRIORITY, " + finalFields + " FROM ADDRESS " +
                CreateWhereClause(searchTerm, new DateTime(end.Year, 1, 1), end) + " " +
                GetTeamFilterString() + "ORDER BY 1, 2, 3";
        }

        private string CreateQueryInsideYear(
            IReadOnlyCollection<FieldName> fields, string searchTerm, DateTime start, DateTime end)
        {
            // Without a priority column, ORDER BY 1, 2 sorts by month and then day.
            return "SELECT DISTINCT " + GetFields(fields) + " FROM ADDRESS " +
                CreateWhereClause(searchTerm, start, end) + " " + GetTeamFilterString() +
                "ORDER BY 1, 2";
        }

        private string CreateWhereClause(string searchTerm, DateTime start, DateTime end)
        {
            return
                "WHERE ADDRESS.BIRTHDAY IS NOT NULL AND ADDRESS.DEACTIVATED=0 " +
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "AND IsInInterval(Birthday, {0:yyyy-MM-dd}, {1:yyyy-MM-dd}, FALSE) = TRUE ", start, end) +
                GetSearchString(searchTerm) + GetFilterString();
        }

        private string GetFields(IReadOnlyCollection<FieldName> fields)
        {
            var additionalFields = new FieldName[] { "BIRTHDAY" };
            // BIRTHDAY is always selected, and Distinct keeps it from appearing twice when the
            // caller already asked for it.
            var finalFields = string.Join(", ", fields.Union(additionalFields).Distinct());
            return "MONTH(ADDRESS.BIRTHDAY), DAY(ADDRESS.BIRTHDAY), " + finalFields + ", 'ADDRESS' AS OBJECT_TYPE_FOR_CUSTOM_QUERY";
        }

        private string GetSearchString(string searchTerm)
        {
            // Single quotes in the search term are doubled so the term stays inside the quoted
            // literal; an empty or null term adds no condition.
            return !string.IsNullOrEmpty(searchTerm) ? "AND ADDRESS.matchesRelevantField('" + searchTerm.Replace("'", "''") + "') " : string.Empty;
        }

        private string GetFilterString()
        {
            var filterString = CreateFilterString();
            // The filter is wrapped in parentheses so its own OR parts cannot combine with the
            // conditions before it.
            return !string.IsNullOrEmpty(filterString) ? "AND (" + filterString + ")" : string.Empty;
        }

        private string GetTeamFilterString()
        {
            var teamFilter = CreateTeamFilterString();

            // The trailing space separates a non-empty team filter from the following UNION or
            // ORDER BY text.
            return !string.IsNullOrEmpty(teamFilter) ? teamFilter + " " : string.Empty;
        }
    }
}
