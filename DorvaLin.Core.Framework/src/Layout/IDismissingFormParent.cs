/*
 * Dismisses a form view model shown in the given window.
 */
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Layout
{
   public interface IDismissingFormParent
   {
      void Dismiss(IWindow window, IFormViewModel formViewModel);
   }
}
