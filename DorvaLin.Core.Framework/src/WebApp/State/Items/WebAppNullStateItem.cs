/*
 * A single shared state item that serializes to JSON null and has nothing to unload.
 */
namespace DorvaLin.Core.Framework.WebApp.State.Items
{
	using Newtonsoft.Json.Linq;

	public sealed class WebAppNullStateItem : IWebAppSerializableStateItem
	{
		public static WebAppNullStateItem Instance { get; } = new WebAppNullStateItem();
		
		WebAppNullStateItem() { }

		public JToken Serialize() => JValue.CreateNull();

		public void Unload() { ; }
	}
}
