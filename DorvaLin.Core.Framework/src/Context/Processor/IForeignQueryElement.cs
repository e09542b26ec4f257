using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.Framework.Context.Processor
{
	/// <summary>
	/// A query element that depends on a context item and is refreshed when the database changes.
	/// </summary>
	public interface IForeignQueryElement
	{
		/// <summary>
		/// The context item whose data object this element reads.
		/// </summary>
		IContextItemWithDataObject ContextItem { get; }

		/// <summary>
		/// Called when a database change may affect the query result.
		/// </summary>
		void Update();

		/// <summary>
		/// Called when the IQueryProcessor is unloaded.
		/// </summary>
		void OnUnload();
	}
}
