using System.Linq;

namespace DorvaLin.Core.Framework.Form
{
	delegate void FormParentEventHandler(IFormViewModel sender, IFormParent formParent);

	interface IFormParent
	{
		/// <summary>
		/// Call this first; Dismiss expects a form that this parent can dismiss.
		/// </summary>
		bool IsDismissable(IFormViewModel formViewModel);

	 /// <summary>
	 /// Dismisses the given form from this parent.
	 /// </summary>
	 /// <param name="formViewModel">The form to dismiss</param>
		void Dismiss(IFormViewModel formViewModel);
	}
}
