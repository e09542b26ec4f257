/*
 * Describes one in-app setting by name, value type, scope, title and nullability, with a generic
 * accessor for its default value.
 */
namespace DorvaLin.Core.Framework.InApp.Settings
{
	public interface IInAppSettingDefinition
	{
		string Name { get; }
		InAppSettingValueType ValueType { get; }
		InAppSettingScope Scope { get; }
		string Title { get; }
		bool Nullable { get; }

		TValue GetDefaultValue<TValue>();
	}
}
