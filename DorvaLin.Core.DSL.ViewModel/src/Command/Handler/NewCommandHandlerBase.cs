/*
 * Implements the shared flow for creating a new record: decide whether the command may run, build
 * an empty object of the resolved type, fill in defaults, then either open it in an edit form or
 * save it directly. The object type comes from the command parameters first and from the source
 * form otherwise. Creation runs in a fixed order: a domain DataObject, wrapped in a
 * SavingDataObject, wrapped again for editing by the core factory, then initializers, then the
 * subclass hook. When the edit form is shown, its closing and closed events drive the follow-up:
 * opening the saved record and calling the caller's callback.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Converter;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    public abstract class NewCommandHandlerBase<TNewCommandParameters> : CommandHandler<TNewCommandParameters>
        where TNewCommandParameters : NewCommandParameters
    {
        /// <summary>
        /// Dependencies set by the constructor. The protected ones are shared with subclasses,
        /// while the dispatcher stays private and is used only by ShowErrorMessage.
        /// </summary>
        protected readonly INavigationService NavigationService;
        protected readonly ICoreDataObjectFactory CoreDataObjectFactory;
        protected readonly IDataObjectRepository DataObjectRepository;
        protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        protected readonly IWindowManager WindowManager;
        protected readonly IDataObjectInitializerFactory DataObjectInitializerFactory;
        protected readonly IAvailabilitySet AvailabilitySet;

        protected NewCommandHandlerBase(
            INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IAvailabilitySet availabilitySet)
        {
            NavigationService = navigationService;
            CoreDataObjectFactory = coreDataObjectFactory;
            DataObjectRepository = dataObjectRepository;
            ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _mainThreadDispatcher = mainThreadDispatcher;
            WindowManager = windowManager;
            DataObjectInitializerFactory = dataObjectInitializerFactory;
            AvailabilitySet = availabilitySet;
        }

        /// <summary>
        /// Returns false when the source form shows a favorites list, when no object type can be
        /// resolved, or when no definition exists for that type. Otherwise the definition's
        /// CanCreate flag decides.
        /// </summary>
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            if (IsOnFavoriteList(sourceForm))
                return false;

            var objectType = GetObjectType(sourceForm, Parameters);
            if (objectType == null)
                return false;

            // A missing definition counts as not creatable instead of letting the exception
            // escape.
            try
            {
                var objectTypeDefinition = ObjectTypeDefinitionRepository.ResolveByObjectType(objectType);
                return objectTypeDefinition.CanCreate;
            }
            catch (DefinitionNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reading the primary context item can throw InvalidContextItemException. Such a context
        /// counts as not a favorites list, and a null form or null context also gives false.
        /// </summary>
        private bool IsOnFavoriteList(IFormViewModel sourceForm)
        {
            try
            {
                return sourceForm?.Context?.Primary is FavoriteMassDataContextItem;
            }
            catch (Framework.Context.InvalidContextItemException)
            {
                return false;
            }
        }

        /// <summary>
        /// Running the command directly always opens the edit form and uses the parameters bound to
        /// this handler.
        /// </summary>
        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            await CreateRecord(sourceForm, Parameters, true);
        }

        /// <summary>
        /// Creates the record.
        /// </summary>
        protected async Task<ICoreDataObject> CreateRecord(
            IFormViewModel sourceForm,
            TNewCommandParameters parameters,
            bool showCreationForm,
            bool interactive = true,
            CancellationTokenSource cancellationTokenSource = null)
        {
            // Editing availability is checked before anything is built. If it is unavailable, the
            // user sees the error dialog and null is returned. A missing object type below also
            // returns null, but shows no message.
            if (!AvailabilitySet.DataObjectEditingAvailable)
            {
                ShowErrorMessage();
                return null;
            }

            var objectType = GetObjectType(sourceForm, parameters);
            if (objectType == null)
                return null;

            var coreDataObject = await CreateCoreDataObject(sourceForm, objectType, parameters);

            // With the form, the new object is handed over unsaved, and the method returns as soon
            // as navigation starts. Without the form, the object is saved right away through the
            // repository, passing on the interactive flag and the cancellation source.
            if (showCreationForm)
            {
                NavigateToCreateForm(sourceForm, coreDataObject, parameters);
            }
            else
            {
                await DataObjectRepository.UpdateAsync(coreDataObject, interactive, cancellationTokenSource);
            }

            return coreDataObject;
        }

        private void NavigateToCreateForm(IFormViewModel sourceForm, ICoreDataObject coreDataObject, TNewCommandParameters parameters)
        {
            // The edit form is reached through the generic OpenRecord intent in edit state, with a
            // context item built from the new object and exported as the main context.
            var intentProperty = new IntentProperty("smartdesign.base.OpenRecord", FormState.Edit, IntentType.Editing);
            var contextItem = new DataObjectContextItem(DataObjectRepository, CoreDataObjectFactory);
            contextItem.InitializeFromDataObject(coreDataObject);

            // Read once, when navigation starts. Null parameters mean no follow-up navigation.
            var openAfterSaving = (parameters as NewCommandParameters)?.OpenAfterSaving ?? false;

            NavigationService.Navigate(sourceForm, intentProperty, new NavigationOptions()
                .WithExportedContext(context => { context.ExportMain(contextItem); })
                .WithFormParameters(formParameters =>
                {
                    // The closing handler receives the form being closed and the open-after-saving
                    // flag. The closed handler only forwards the result to the caller's callback.
                    formParameters
                        .WithEventHandler(FormEvent.Closing, async (form, result) => await OnBeforeCreateFormClosed(form, result, parameters, openAfterSaving))
                        .WithEventHandler(FormEvent.Closed, async (form, result) => await OnAfterCreateFormClosed(result, parameters));
                }));
        }

        private async Task<ICoreDataObject> CreateCoreDataObject(IFormViewModel sourceForm, ObjectType objectType, TNewCommandParameters parameters)
        {
            // Create domain data object based on type.
            DataObject dataObject = CreateNewDataObject(objectType);

            // Wrap in saving data object.
            var savingDataObject = new SavingDataObject(dataObject);

            // Wrap new data object in core data object.
            var coreDataObject = CoreDataObjectFactory.CreateCoreDataObjectForEditing(savingDataObject, objectType);

            // Defaults are applied before HandleAdditionalParameters, so any value a subclass sets
            // there is written after the initializers have run.
            await ApplyDefaults(coreDataObject, sourceForm, parameters);
            HandleAdditionalParameters(savingDataObject, parameters);

            return coreDataObject;
        }

        protected virtual async Task ApplyDefaults(
            ICoreDataObject coreDataObject,
            IFormViewModel sourceForm,
            TNewCommandParameters parameters)
        {
            // The initializer set comes from a virtual factory method, so contact and expense
            // handlers can substitute their own. With null parameters, the initial field values
            // and permission owners passed on are null.
            var collection = CreateDataObjectInitializers(coreDataObject.ObjectType, sourceForm, (NewCommandParameters)parameters);
            await collection.InitializeDataObjectAsync(
                coreDataObject,
                ((NewCommandParameters)parameters)?.InitialFieldValues,
                ((NewCommandParameters)parameters)?.PermissionOwners,
                null);
        }

        /// <summary>
        /// Empty hook for subclasses that read extra parameters. It receives the inner
        /// SavingDataObject, not the core wrapper.
        /// </summary>
        protected virtual void HandleAdditionalParameters(SavingDataObject savingDataObject, TNewCommandParameters parameters)
        {
        }

        internal virtual IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType, IFormViewModel sourceForm, NewCommandParameters parameters)
        {
            return DataObjectInitializerFactory.CreateInitializers(objectType, sourceForm);
        }

        internal void ShowErrorMessage()
        {
            // Showing the dialog is marshalled onto the main thread through the dispatcher.
            _mainThreadDispatcher.Invoke(() => WindowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection));
        }

        private static DataObject CreateNewDataObject(ObjectType objectType)
        {
            // The new domain object carries only the object type's name; every field value comes
            // later from the initializers.
            return new DataObject(objectType.Name);
        }

        private ObjectType GetObjectType(IFormViewModel sourceForm, TNewCommandParameters parameters)
        {
            // An object type in the parameters wins. The source form is consulted only when that
            // type is absent or the parameters are null.
            return parameters?.ObjectType != null ? parameters.ObjectType : GetObjectType(sourceForm);
        }

        internal virtual ObjectType GetObjectType(IFormViewModel sourceForm)
        {
            // A root widget that defines a non-null main object type takes precedence. Otherwise
            // the primary context item's object type is used. The result is null when neither
            // applies, including for a null form.
            if (sourceForm?.RootWidget is IMainObjectTypeDefiningWidgetViewModel widget && widget.MainObjectType != null)
            {
                return widget.MainObjectType;
            }

            return (sourceForm?.Context?.Primary as IMassDataContextItemWithObjectType)?.ObjectType;
        }
        
        /// <summary>
        /// Called with the form that is closing. When open-after-saving was requested, it navigates
        /// to the saved record, and it always completes synchronously.
        /// </summary>
        protected virtual Task OnBeforeCreateFormClosed(
            IFormViewModel sourceForm,
            ModalFormResult modalFormResult,
            TNewCommandParameters commandParameters,
            bool openAfterSaving)
        {
            if (openAfterSaving)
            {
                OpenAfterSaving(sourceForm, modalFormResult);
            }
            return Task.FromResult(0);
        }

        private async Task OnAfterCreateFormClosed(
            ModalFormResult modalFormResult,
            TNewCommandParameters commandParameters)
        {
            // Without a callback in the parameters nothing happens. Otherwise the modal result is
            // wrapped in ModalFormEventArgs and the callback is awaited.
            if ((commandParameters as NewCommandParameters)?.OnAfterEditFormClosed == null)
                return;

            await ((NewCommandParameters) commandParameters).OnAfterEditFormClosed.Invoke(
                new ModalFormEventArgs(modalFormResult));
        }

        private static void OpenAfterSaving(IFormViewModel sourceForm, ModalFormResult modalFormResult)
        {
            // Any result type other than Positive returns without navigating.
            if (modalFormResult.Type != ModalFormResultType.Positive)
                return;

            var coreDataObject = (sourceForm.Context.Primary as IContextItemWithDataObject)?.DataObject;
            if (coreDataObject == null)
                return; // should not happen

            // The record is opened through a list context holding just this one object, selected,
            // with the definition's list summary. That summary is null when the object has no
            // definition.
            var contextItem = new DataObjectWithCustomMassDataContextItem(new[] { coreDataObject }, coreDataObject, coreDataObject.ObjectTypeDefinition?.ListSummary);
            // Uses read state and the loading intent type, unlike the edit intent used for the
            // creation form.
            var intentProperty = new IntentProperty("smartdesign.base.OpenRecordWithList", FormState.Read, IntentType.Loading);

            sourceForm.Navigate(intentProperty, contextItem);
        }
    }
}
