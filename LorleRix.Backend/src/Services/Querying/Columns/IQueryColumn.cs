/*
 * Query columns render themselves to SQL, passing each field name through a qualifier supplied by
 * the caller.
 */
namespace LorleRix.Backend.Services.Querying.Columns
{
	public delegate LorleRix.DomainEntity.FieldName QueryFieldQualifier(LorleRix.DomainEntity.FieldName fieldName);

	public interface IQueryColumn
	{
		string ToSql(QueryFieldQualifier fieldQualifier);
	}
}
