/*
 * Declares two ways to build a selection navigation request from a source form, each with a title,
 * initial search term and a handler for the form-dismissed event.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Navigation
{
    public interface IRecordSelectionNavigationFactory
    {
        NavigationRequest CreateNavigationRequest(
            IFormViewModel sourceForm,
            ObjectType objectType,
            Query query,
            string title,
            bool showRecentlyUsed,
            string initialSearchTerm,
            FormEventHandler<FormDismissedEvent> finishedEventHandler);

        /// <summary>
        /// Takes a searchable context item in place of object type, query and the recently-used
        /// flag.
        /// </summary>
        NavigationRequest CreateNavigationRequest(
            IFormViewModel sourceForm,
            IMassDataContextItemWithSearch contextItem,
            string title,
            string initialSearchTerm,
            FormEventHandler<FormDismissedEvent> finishedEventHandler);
    }
}
