/*
 * Supplies backend-specific query text fragments for including uncommitted records and for
 * omitting link fields.
 */
namespace LorleRix.Backend.Services.Querying
{
	public interface IBackendQueryHandler
	{
		string IncludeUncommittedRecordsTablePrefix { get; }
		string IncludeUncommittedRecordsHint { get; }
		string NoLinkFieldsHint { get; }
		string NoLinkFieldsLinkJoinParameter { get; }
		string NoLinkFieldsDossierParameter { get; }
	}
}
