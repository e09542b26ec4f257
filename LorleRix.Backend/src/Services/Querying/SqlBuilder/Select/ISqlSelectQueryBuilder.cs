/*
 * Fluent builder for one SQL select. Each Select or With call returns a builder, so calls chain,
 * and Build returns the finished query together with its team-filter flag.
 */
using System.Collections.Generic;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select
{
	public interface ISqlSelectQueryBuilder
	{
		ISqlSelectQueryBuilder WithDistinct(bool distinct);
		ISqlSelectQueryBuilder SelectField(FieldName fieldName);
		ISqlSelectQueryBuilder Select(IQueryColumn queryColumn);
		ISqlSelectQueryBuilder ResetSelects();
		
		ISqlSelectQueryBuilder WithFilter(IQueryFilter filter);
		/// <summary>
		/// WithNoDefaultFilter, WithNoDefaultTeamFilter and WithNoDefaultOrdering are separate
		/// calls from WithFilter, WithTeamFilter and WithOrdering, so callers opt out of each
		/// default clause on its own.
		/// </summary>
		ISqlSelectQueryBuilder WithNoDefaultFilter();
		ISqlSelectQueryBuilder WithSearchTerm(string searchTerm);
		ISqlSelectQueryBuilder WithSmartTags(IReadOnlyCollection<SmartTag> smartTags);
		
		ISqlSelectQueryBuilder WithTeamFilter(TeamFilter teamFilter);
		ISqlSelectQueryBuilder WithNoDefaultTeamFilter();
		
		ISqlSelectQueryBuilder WithGrouping(FieldName groupField);
		ISqlSelectQueryBuilder WithOrdering(IReadOnlyList<IQueryOrdering> orderings);
		ISqlSelectQueryBuilder WithNoDefaultOrdering();

		ISqlSelectQueryBuilder WithUncommittedRecords();

		ISqlSelectQuery Build();
	}
}
