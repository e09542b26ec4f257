/*
 * Builds a NavigationRequest from a source form and custom form content; navigationFlags defaults
 * to NavigationFlags.None.
 */
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.Framework.Form.Custom
{
	public interface ICustomFormNavigationFactory
	{
		NavigationRequest Create(IFormViewModel sourceForm, ICustomFormContent customFormContent, NavigationFlags navigationFlags = NavigationFlags.None);
	}
}
