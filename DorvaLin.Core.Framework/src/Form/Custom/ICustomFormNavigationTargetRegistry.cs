/*
 * Registers an ICustomFormContent type, given as the generic argument, under an intent id string.
 */
namespace DorvaLin.Core.Framework.Form.Custom
{
	public interface ICustomFormNavigationTargetRegistry
	{
		void Register<T>(string intentId) where T : ICustomFormContent;
	}
}
