/*
 * A named state item property that carries a typed value, which is fixed at construction.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Property
{
	public class WebAppStateItemProperty<TValue> : WebAppStateItemProperty
	{
		public TValue Value { get; }

		public WebAppStateItemProperty(string name, TValue value) : base(name)
		{
			Value = value;
		}
	}
}
