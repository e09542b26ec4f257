/*
 * The five kinds of value an in-app setting definition can declare.
 */
namespace DorvaLin.Core.Framework.InApp.Settings
{
	public enum InAppSettingValueType
	{
		String,
		Integer,
		Float,
		Boolean,
		Color
	}
}
