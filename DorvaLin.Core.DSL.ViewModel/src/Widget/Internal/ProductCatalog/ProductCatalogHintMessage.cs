/*
 * Holds a hint type and its message text, both set only by the constructor.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog
{
	public class ProductCatalogHintMessage
	{
		public ProductCatalogHintMessageType HintMessageType { get; private set; }
		public string Message { get; private set; }

		public ProductCatalogHintMessage(ProductCatalogHintMessageType hintMessageType, string message)
		{
			HintMessageType = hintMessageType;
			Message = message;
		}
	}
}
