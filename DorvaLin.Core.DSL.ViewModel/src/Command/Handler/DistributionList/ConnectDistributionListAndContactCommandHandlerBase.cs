/*
 * Lets the user link a contact and a distribution list by choosing a record in a selector dialog.
 * ExecuteAsync reads the source record from the execution context and opens the selector with the
 * subclass's record type and filter. Then, inside a progress wrapper, it either saves the link
 * through the backend at once (source form in read mode) or adds the picked record to the source's
 * SavingDataObject, and finally reloads the source widget. Subclasses decide which object is the
 * distribution list and which is the contact. SourceRecord and PickedRecord are set during each
 * run and read by later steps, so those steps must keep this order.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Data.Selector;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using Query = LorleRix.DomainEntity.Query.Query;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DistributionList
{
    public abstract class ConnectDistributionListAndContactCommandHandlerBase : CommandHandler
    {
        private readonly IBackend _backend;
        private readonly ICoreDataObjectSelector _coreDataObjectSelector;
        private readonly IWindowManager _windowManager;

        protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;
        /// <summary>
        /// If the repository does not know this type name, no selector opens, PickedRecord stays
        /// null and nothing is added.
        /// </summary>
        protected abstract ObjectTypeName RecordTypeNameToPick { get; }
        /// <summary>
        /// Set by GetSourceRecord on each execution; when it is null the command stops before any
        /// dialog opens.
        /// </summary>
        protected ICoreDataObject SourceRecord;
        /// <summary>
        /// Null when the type is unknown or the selector returns no record; the command then ends
        /// without saving.
        /// </summary>
        protected ICoreDataObject PickedRecord;
        /// <summary>
        /// DistributionList and Contact are read only on the read-mode path that saves immediately.
        /// </summary>
        protected abstract ICoreDataObject DistributionList { get; }
        protected abstract ICoreDataObject Contact { get; }
        /// <summary>
        /// When null, the selector is opened with a null query instead of a filtered one.
        /// </summary>
        protected abstract IQueryFilter FilterForPickableRecords { get; }
        

        protected ConnectDistributionListAndContactCommandHandlerBase(IBackend backend, ICoreDataObjectSelector coreDataObjectSelector,
            IWindowManager windowManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _backend = backend;
            _coreDataObjectSelector = coreDataObjectSelector;
            _windowManager = windowManager;
            ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            GetSourceRecord();
            if (SourceRecord != null)
            {
                await PickRecord(sourceForm);

                if (PickedRecord != null)
                {
                    // Reload runs inside the same progress scope, only after the add step has
                    // finished.
                    await ExecutionContext.ExecuteWithProgressAsync(async () =>
                    {
                        await AddContactToDistributionList();
                        await sourceWidget.ReloadAsync();
                    });
                }
            }
        }

        private void GetSourceRecord()
        {
            // The Try result is ignored; the null check in ExecuteAsync guards the assigned value.
            ExecutionContext.TryGetSourceObject(out ICoreDataObject sourceRecord);
            SourceRecord = sourceRecord;
        }

        private async Task PickRecord(IFormViewModel sourceForm)
        {
            var query = FilterForPickableRecords != null
                ? new Query {Filter = FilterForPickableRecords}
                : null;

            ICoreDataObject pickedRecord = null;
            if (ObjectTypeDefinitionRepository.TryGetObjectType(RecordTypeNameToPick, out ObjectType objectType))
            {
                pickedRecord = await _coreDataObjectSelector.SelectAsync(sourceForm, objectType, Definition.Label, true, query, "");
            }

            PickedRecord = pickedRecord;
        }

        private async Task AddContactToDistributionList()
        {
            // In read mode the link goes straight to the backend; otherwise it is only recorded on
            // the source's SavingDataObject, and nothing happens if the wrapped object is not one.
            if (IsInReadMode())
            {
                await AddImmediately();
            }
            else
            {
                if (SourceRecord.WrappedDataObject is SavingDataObject savingDataObject)
                {
                    AddToCache(savingDataObject);
                }
            }
        }

        private async Task AddImmediately()
        {
            try
            {
                await SaveAddedContact(DistributionList, Contact.GGUID);
                _windowManager.ShowNotification(new NotificationViewModel(Strings.NotificationContactAddedToDistributionList,
                    "notification_icon_success", null));
            }
            catch (BackendException)
            {
                _windowManager.ShowNotification(new NotificationViewModel(Strings.NotificationContactCouldNotAddedToDistributionList,
                    "notification_icon_warning", null));
            }
        }

        private void AddToCache(SavingDataObject savingDataObject)
        {
            savingDataObject.AddRecord(PickedRecord.WrappedDataObject);
        }

        private bool IsInReadMode()
        {
            // A null context or source form counts as not read mode, so the cache path is taken.
            return ExecutionContext?.SourceForm?.Mode == FormState.Read;
        }

        private async Task SaveAddedContact(ICoreDataObject distributionList, GUID pickedGuid)
        {
            // A null list or GUID skips the backend call without throwing, so the caller continues
            // as on success.
            if (distributionList != null && pickedGuid != null)
            {
                // The backend call takes a collection, so the single GUID is wrapped in a
                // one-element array.
                await _backend.AddAddressToDistributionList(distributionList.GGUID, new[] { pickedGuid });
            }
        }
    }
}
