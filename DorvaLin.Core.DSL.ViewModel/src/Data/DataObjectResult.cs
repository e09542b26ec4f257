using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data
{
	/// <summary>
	/// Object returned by a data widget, ex embedded data list widget following an OpenRecordIntent.
	/// </summary>
	public class DataObjectResult
	{
		/// <summary>
		/// The record the widget returns; whether it can be null is not checked here.
		/// </summary>
		public ICoreDataObject CoreDataObject { get; }

		public DataObjectResult(ICoreDataObject coreDataObject)
		{
			CoreDataObject = coreDataObject;
		}
	}
}
