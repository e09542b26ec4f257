/*
 * Starts SQL select builders for a plain object type, a wrapping sub query, the records linked to
 * one source record, or a dossier spanning several types. It also merges several select builders
 * into a single union builder.
 */
using System.Collections.Generic;
using LorleRix.Backend.Services.Querying.SqlBuilder.Select;
using LorleRix.Backend.Services.Querying.SqlBuilder.Select.Union;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.SqlBuilder
{
	public interface ISqlQueryBuilderFactory
	{
		ISqlSelectQueryBuilder CreateSelect(ObjectTypeName objectTypeName);
		ISqlSelectQueryBuilder CreateSelectWithSubQuery(ObjectTypeName objectTypeName, ISqlSelectQuery subQuery);
		/// <summary>
		/// The link field inclusion mode chooses between default handling and forcing link fields
		/// in or out of the linked select.
		/// </summary>
		ISqlSelectQueryBuilder CreateLinkedSelect(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, SqlQueryLinkFieldInclusion linkFieldInclusion);
		ISqlSelectQueryBuilder CreateDossierSelect(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, IEnumerable<ObjectTypeName> dossierObjectTypeNames);

		ISqlUnionSelectQueryBuilder CreateUnionSelect(IReadOnlyCollection<ISqlSelectQueryBuilder> selectQueryBuilders);
	}
}
