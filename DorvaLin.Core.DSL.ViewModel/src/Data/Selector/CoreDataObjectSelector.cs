/*
 * Lets a form pick a record by navigating to a record-selection form and awaiting its dismissal.
 * The two public overloads differ only in how the navigation request is built. Each passes a
 * factory to the private SelectAsync, which supplies the dismissal handler. That handler completes
 * a TaskCompletionSource, so the returned task finishes when the selection form is dismissed, not
 * when Navigate returns.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Data.Selector
{
    public class CoreDataObjectSelector : ICoreDataObjectSelector
    {
        private readonly IRecordSelectionNavigationFactory _recordSelectionNavigationFactory;
        private readonly INavigationService _navigationService;

        public CoreDataObjectSelector(IRecordSelectionNavigationFactory recordSelectionNavigationFactory, INavigationService navigationService)
        {
            _recordSelectionNavigationFactory = recordSelectionNavigationFactory;
            _navigationService = navigationService;
        }

        public async Task<ICoreDataObject> SelectAsync(IFormViewModel sourceForm, ObjectType objectType, string title, bool showRecentlyUsed, Query query, string initialSearchTerm)
        {
            // The lambda receives the dismissal handler so it can be wired into the request. The
            // other arguments of this call are captured and forwarded unchanged.
            var dataObject = await SelectAsync(dismissedEventHandler =>
                _recordSelectionNavigationFactory.CreateNavigationRequest(sourceForm, objectType, query, title, showRecentlyUsed, initialSearchTerm, dismissedEventHandler));

            return dataObject;
        }

        /// <summary>
        /// This overload follows the same flow, but the search scope comes from the context item
        /// instead of an object type and query.
        /// </summary>
        public async Task<ICoreDataObject> SelectAsync(IFormViewModel sourceForm, IMassDataContextItemWithSearch contextItem, string title, string initialSearchTerm)
        {
            var dataObject = await SelectAsync(dismissedEventHandler =>
                _recordSelectionNavigationFactory.CreateNavigationRequest(sourceForm, contextItem, title, initialSearchTerm, dismissedEventHandler));

            return dataObject;
        }

        private Task<ICoreDataObject> SelectAsync(Func<FormEventHandler<FormDismissedEvent>, NavigationRequest> navigationRequestFactory)
        {
            // The task stays pending until the dismissal handler or the catch below completes it.
            // If the form is never dismissed, awaiting callers keep waiting.
            var taskCompletionSource = new TaskCompletionSource<ICoreDataObject>();

            var navigationRequest =
                navigationRequestFactory(
                    dismissedEvent =>
                    {
                        // Only a Positive result carrying a DataObjectResult yields a record; a null
                        // Result or any other type resolves to null. TrySetResult keeps a second
                        // dismissal from throwing.
                        if (dismissedEvent.Result?.Type == ModalFormResultType.Positive && dismissedEvent.Result.TryGetResultObject<DataObjectResult>(out var resultObject))
                            taskCompletionSource.TrySetResult(resultObject.CoreDataObject);
                        else
                            taskCompletionSource.TrySetResult(null);

                        // The handler does no asynchronous work of its own, so it returns an
                        // already completed task.
                        return Task.CompletedTask;
                    });

            try
            {
                // If navigation throws, the exception is swallowed and the selection resolves to
                // null, the same as a cancelled pick. TrySetResult avoids an exception if the
                // handler has already completed the task.
                _navigationService.Navigate(navigationRequest);
            }
            catch (Exception)
            {
                taskCompletionSource.TrySetResult(null);
            }

            return taskCompletionSource.Task;
        }
    }
}
