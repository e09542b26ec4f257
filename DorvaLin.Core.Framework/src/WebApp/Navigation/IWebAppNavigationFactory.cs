/*
 * Turns web app requests into navigation requests for a source form. General navigation is built
 * asynchronously from navigation params. A search navigation is built synchronously from an object
 * type name and a search query, and it also takes a handler for the FormDismissedEvent.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.WebApp.Search;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Navigation {
    public interface IWebAppNavigationFactory {
        Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm, WebAppNavigationParams navigationParams);

        NavigationRequest CreateSearchNavigationRequest(IFormViewModel sourceForm, ObjectTypeName objectTypeName,
            WebAppSearchQuery searchQuery, FormEventHandler<FormDismissedEvent> finishedEventHandler);
    }
}
