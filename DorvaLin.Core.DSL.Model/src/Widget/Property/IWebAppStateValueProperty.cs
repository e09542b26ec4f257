/*
 * Tries to read a value as a caller-chosen type and reports whether it succeeded.
 */
namespace DorvaLin.Core.DSL.Model.Widget.Property
{
	public interface IWebAppStateValueProperty
	{
		bool TryGetValue<TValue>(out TValue value);
	}
}
