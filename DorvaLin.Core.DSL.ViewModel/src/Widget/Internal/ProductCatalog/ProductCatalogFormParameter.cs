/*
 * Carries into a form the callback that turns a catalog product and a quantity into a new
 * dependent data object. AddPositionFromProductAsync only awaits and forwards to it.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
	public class ProductCatalogFormParameter : IFormParameter
	{
		#region Fields

		readonly Func<ICoreDataObject, decimal, Task<IDependentCoreDataObject>> _addProductAction;
		
		#endregion

		#region Constructor

		public ProductCatalogFormParameter(Func<ICoreDataObject, decimal, Task<IDependentCoreDataObject>> addProductAction)
		{
			_addProductAction = addProductAction;
		}
		
		#endregion

		#region Public Methods

		public async Task<IDependentCoreDataObject> AddPositionFromProductAsync(
			ICoreDataObject productCoreDataObject, decimal quantity)
		{
			// The callback's result or exception passes straight back to the caller.
			return await _addProductAction(productCoreDataObject, quantity);
		}
		
		#endregion
	}
}
