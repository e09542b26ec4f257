/*
 * The two scopes in which a setting value is read, written or deleted.
 */
namespace DorvaLin.Core.Framework.InApp.Settings
{
	public enum InAppSettingScope
	{
		Global,
		User
	}
}
