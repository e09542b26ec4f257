/*
 * Declares a factory building a parent search navigation request from a source form, a description
 * and a title, plus a dismissal handler.
 */
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search
{
    public interface IParentSearchNavigationFactory
    {
        NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm,
            ParentSearchDescription parentSearchDescription, string title,
            FormEventHandler<FormDismissedEvent> finishedEventHandler);
    }
}
