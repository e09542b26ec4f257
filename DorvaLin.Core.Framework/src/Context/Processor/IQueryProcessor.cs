using DorvaLin.Core.Framework.Data;
using System.Threading.Tasks;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Framework.Context.Processor
{
	/// <summary>
	/// Must only be used below IContextProcessor; must not be injected in any class!
	/// </summary>
	public delegate void QueryChangedEventHandler(IQueryProcessor queryProcessor);

	/// <summary>
	/// Builds the final query for a context, applying replacements and permission queries, and
	/// reports changes.
	/// </summary>
	public interface IQueryProcessor
	{
		/// <summary>
		/// To be called when a query parameter needs to be loaded asynchronously
		/// </summary>
		Task LoadAsync();

		/// <summary>
		/// The fully processed query including all replacements
		/// </summary>
		Query ProcessedQuery { get; }

		/// <summary>
		/// Includes permission queries from app content in query commands.
		/// </summary>
		void ReplaceQuery(Query query);

		/// <summary>
		/// Triggers inside the same called thread;
		/// uses async/await only for external components.
		/// </summary>
		event QueryChangedEventHandler QueryChanged;

		/// <summary>
		/// Called when the processor is unloaded; after this the query should no longer be used.
		/// </summary>
		void OnUnload();
	}
}
