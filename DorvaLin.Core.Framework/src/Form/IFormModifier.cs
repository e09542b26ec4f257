/*
 * Declares a single hook that receives a form view model after it is created.
 */
namespace DorvaLin.Core.Framework.Form
{
	public interface IFormModifier
	{
		void OnAfterFormCreated(IFormViewModel formViewModel);
	}
}
