using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data
{
	/// <summary>
	/// Object returned by a data widget after a record has been edited.
	/// </summary>
	public class DataObjectEditingResult : DataObjectResult
	{
		/// <summary>
		/// True when the edited record was newly created rather than an existing one.
		/// </summary>
		public bool IsNew { get; }

		public DataObjectEditingResult(ICoreDataObject coreDataObject, bool isNew)
			: base(coreDataObject)
		{
			IsNew = isNew;
		}
	}
}
