/*
 * Builds the query text for a birthday list over address records, limited to a day-of-year range
 * and narrowed by the search term, the general filter and the team filter from the base class. A
 * range inside one calendar year becomes a single SELECT. A range that crosses New Year is split
 * into two SELECTs joined by UNION, one up to 31 December and one from 1 January. Each part is
 * tagged with a priority so that the earlier part sorts first. TableColumns overrides the base
 * list's columns to include GwsType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using LorleRix.DomainEntity;
using CommandActionButtonViewModel = DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action.CommandActionButtonViewModel;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using LorleRix.Backend;
using VelreRa.Util;
using LorleRix.Backend.Services.Querying.Serializers;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
	public class GwBirthdayListViewModel : BirthdayListViewModel
	{
		protected override IEnumerable<FieldName> TableColumns => new[] { FieldNames.Address.Title, FieldNames.Address.ChristianName, FieldNames.Address.Name, FieldNames.Address.Birthday, FieldNames.GwsType };

		public GwBirthdayListViewModel(IMainThreadDispatcher mainThreadDispatcher, IDataObjectRepository dataObjectRepository, IImageProviders imageProviders, IFavorizingHandler favorizingHandler, ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory, IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IContextItemFactory contextItemFactory, IBackend backend, IDateTimeInfoProvider dateTimeInfoProvider, CommandActionButtonViewModel actionButton, IQueryFilterSerializer queryFilterSerializer, ITeamFilterSerializer teamFilterSerializer) : base(mainThreadDispatcher, dataObjectRepository, imageProviders, favorizingHandler, commandDefinitionRepository, commandHandlerFactory, radialMenuViewModelFactory, windowManager, objectTypeDefinitionRepository, contextItemFactory, backend, dateTimeInfoProvider, actionButton, queryFilterSerializer, teamFilterSerializer)
		{
		}

        protected override string CreateQueryForPeriod(IReadOnlyCollection<FieldName> fields, string searchTerm, DateTime start, DateTime end)
        {
            // Only the year numbers are compared: 2023-12-20 to 2024-01-10 takes the split branch,
            // while 2024-03-01 to 2024-03-31 does not.
            if (start.Year != end.Year)
			{
                return CreateQueryOverlappingYears(fields, searchTerm, start, end);
            }
            else
            {
                return CreateQueryInsideYear(fields, searchTerm, start, end);
            }
        }

        private string CreateQueryOverlappingYears(IReadOnlyCollection<FieldName> fields, string searchTerm, DateTime start, DateTime end)
        {
            var fieldsString = GetFields(fields);
            // For example, with start 2023-12-20 and end 2024-01-10, the PRIORITY 1 part covers
            // 20–31 December and the PRIORITY 2 part covers 1–10 January. ORDER BY 1, 2 sorts by
            // priority and then by the DAYOFYEARLEAP column that GetFields puts first, so December
            // birthdays come before January ones.
            return $"SELECT DISTINCT 1 AS PRIORITY, {fieldsString} FROM ADDRESS {CreateWhereClause(searchTerm, start, new DateTime(start.Year, 12, 31))} {GetTeamFilterString()}" +
                $" UNION SELECT DISTINCT 2 AS PRIORITY, {fieldsString} FROM ADDRESS {CreateWhereClause(searchTerm, new DateTime(end.Year, 1, 1), end)} {GetTeamFilterString()}" +
                "ORDER BY 1, 2";
        }

        private string CreateQueryInsideYear(IReadOnlyCollection<FieldName> fields, string searchTerm, DateTime start, DateTime end)
        {
            var fieldsString = GetFields(fields);
            // Here column 1 is the leading DAYOFYEARLEAP value from GetFields, so rows come back
            // in day-of-year order.
            return $"SELECT DISTINCT {fieldsString} FROM ADDRESS {CreateWhereClause(searchTerm, start, end)} {GetTeamFilterString()}" +
                "ORDER BY 1";
        }

        private string CreateWhereClause(string searchTerm, DateTime start, DateTime end)
        {
            // Compares day-of-year values instead of full dates, so the birth year plays no part;
            // the bounds are formatted invariantly as yyyy-MM-dd, and the search and filter parts
            // each bring their own leading AND.
            return "WHERE ADDRESS.BIRTHDAY IS NOT NULL AND ADDRESS.GWDEACTIVATED=0 " +
                FormattableString.Invariant($"AND DAYOFYEARLEAP(ADDRESS.BIRTHDAY) >= DAYOFYEARLEAP({start:yyyy-MM-dd}) ") +
                FormattableString.Invariant($"AND DAYOFYEARLEAP(ADDRESS.BIRTHDAY) <= DAYOFYEARLEAP({end:yyyy-MM-dd}) ") +
                GetSearchString(searchTerm) +
                GetFilterString();
        }

        private string GetFields(IReadOnlyCollection<FieldName> fields)
        {
            // BIRTHDAY is always selected; the union adds it only when the caller's fields do not
            // already contain it.
            FieldName[] mandatoryFields = { "BIRTHDAY" };
            var distinctFields = fields.Union(mandatoryFields).Distinct();
            var fieldsString = string.Join(", ", distinctFields);
            // The leading DAYOFYEARLEAP column is what the ORDER BY clauses refer to by position,
            // and every row carries the constant 'ADDRESS' as its object type column.
            return $"DAYOFYEARLEAP(ADDRESS.BIRTHDAY), {fieldsString}, 'ADDRESS' AS OBJECT_TYPE_FOR_CUSTOM_QUERY";
        }

        private string GetSearchString(string searchTerm)
        {
            // Single quotes in the term are doubled so it stays inside the quoted literal, for
            // example O'Neil becomes O''Neil; an empty term adds nothing.
            return string.IsNullOrEmpty(searchTerm) ? string.Empty : $"AND ADDRESS.matchesRelevantField('{searchTerm.Replace("'", "''")}') ";
        }

        private string GetFilterString()
        {
            var filterString = CreateFilterString();
            // The parentheses keep any OR inside the filter from combining with the earlier AND
            // conditions.
            return string.IsNullOrEmpty(filterString) ? string.Empty : $"AND ({filterString})";
        }

        private string GetTeamFilterString()
        {
            var filterString = CreateTeamFilterString();
            // The trailing space keeps the filter apart from the ORDER BY text appended after it.
            return string.IsNullOrEmpty(filterString) ? string.Empty :  filterString + " ";
        }
    }
}
