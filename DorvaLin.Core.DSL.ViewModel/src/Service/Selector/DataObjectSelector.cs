/*
 * Turns the navigation-driven selector form into a call that can be awaited. Each overload asks
 * the factory for a navigation request that carries a completion callback, starts navigation, and
 * then awaits a TaskCompletionSource that only that callback resolves. The callback yields the
 * chosen object for a DataObjectModalFormResult and null for any other result. The overloads
 * differ only in which factory method builds the request: all records of a type, optionally
 * narrowed by a query, or a supplied set of options.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.Selector
{
    public class DataObjectSelector : IDataObjectSelector
    {
        private readonly INavigationService _navigationService;
        private readonly DataObjectSelectorFormFactory _dataObjectSelectorFormFactory;

        public DataObjectSelector(
            INavigationService navigationService,
            DataObjectSelectorFormFactory dataObjectSelectorFormFactory)
        {
            _navigationService = navigationService;
            _dataObjectSelectorFormFactory = dataObjectSelectorFormFactory;
        }

        public async Task<ICoreDataObject> SelectSingleDataObject(ObjectType objectType, IFormViewModel sourceForm, string selectorTitle, ContextItemQueryDefinition query = null)
        {
            // The callback below captures this source, and the returned task stays pending until
            // the callback runs; TrySetResult makes any later invocation a no-op instead of
            // throwing.
            var taskCompletionSource = new TaskCompletionSource<ICoreDataObject>();

            var navigationRequest = _dataObjectSelectorFormFactory.CreateSelectFromAllRecordNavigationRequest(
                sourceForm,
                objectType,
                selectorTitle,
                (model, result) =>
                {
                    if (result is DataObjectModalFormResult dataObjectResult)
                    {
                        taskCompletionSource.TrySetResult(dataObjectResult.DataObject);
                    }
                    else
                    {
                        // Any result that is not a DataObjectModalFormResult, such as a dismissed
                        // form, resolves to null, so callers must treat null as "nothing
                        // selected".
                        taskCompletionSource.TrySetResult(null);
                    }

                    return Task.CompletedTask;
                }, 
                query);

            // Navigate is not awaited; completion is signalled only through the callback.
            _navigationService.Navigate(navigationRequest);

            return await taskCompletionSource.Task;
        }

        public async Task<ICoreDataObject> SelectSingleDataObject(IMassDataContextItemWithObjectType possibleOptions, IFormViewModel sourceForm, string selectorTitle)
        {
            var taskCompletionSource = new TaskCompletionSource<ICoreDataObject>();

            var navigationRequest = _dataObjectSelectorFormFactory.CreateSelectFromPredefinedRecordsNavigationRequest(
                sourceForm,
                possibleOptions,
                selectorTitle,
                (model, result) =>
                {
                    // Same resolution rule as the other overload: the selected object for a
                    // data-object result, null otherwise.
                    if (result is DataObjectModalFormResult dataObjectResult)
                    {
                        taskCompletionSource.TrySetResult(dataObjectResult.DataObject);
                    }
                    else
                    {
                        taskCompletionSource.TrySetResult(null);
                    }

                    return Task.CompletedTask;
                });

            _navigationService.Navigate(navigationRequest);

            return await taskCompletionSource.Task;
        }
    }
}
