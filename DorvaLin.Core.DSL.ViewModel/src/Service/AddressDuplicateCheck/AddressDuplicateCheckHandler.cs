/*
 * Runs an address duplicate check against the backend and, when candidates come back, shows them
 * in an overlay dialog whose outcome is returned as a DuplicateCheckResult. AutomaticCheck and
 * ManualCheck both pass through the source form's progress tracker into CheckDuplicates, which
 * asks the backend for candidates and returns NoDuplicatesFound when the list is empty. Otherwise
 * the handler builds the intent, form definition and navigation options in code, navigates, and
 * waits on a TaskCompletionSource kept in a field. The dismissal handler registered with the
 * navigation options completes that source, turning the modal result into selected, ignored or
 * cancelled. Connection and backend failures are rethrown as DuplicateCheckException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Util;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Navigation;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using IBackend = LorleRix.Backend.IBackend;

namespace DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck
{
    public class AddressDuplicateCheckHandler : IAddressDuplicateCheckHandler
    {
        /// <summary>
        /// The list widget and the imported context item share data through this context item name:
        /// the list's data source points at CONTEXTITEM_LIST, and the exported main context fills
        /// it.
        /// </summary>
        private const string WIDGET_LIST = "duplicateList";
        private const string CONTEXTITEM_LIST = "duplicateMD";

        private const string SEPARATOR = ", ";

        /// <summary>
        /// Synthetic field names written onto each candidate and then used as the summary's caption
        /// and description, so the list shows the composed text instead of the address type's
        /// normal summary.
        /// </summary>
        private const string DUPLICATECHECK_CAPTION_FIELDNAME = "DUPLICATECHECK_CAPTION";
        private const string DUPLICATECHECK_DESCRIPTION_FIELDNAME = "DUPLICATECHECK_DESCRIPTION";

        private const string COMMANDID_SAVE = "dorvalin.internal.save_address_duplicate";

        /// <summary>
        /// Added to the stored standard address index before reading Zip and Town, so a stored
        /// index of 0 reads those fields at index 1; the email index is used without this shift.
        /// </summary>
        private const int STANDARD_ADDRESS_INDEX_OFFSET = 1;

        private readonly IBackend _backend;
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly INavigationService _navigationService;
        private readonly DorvaLin.Core.Framework.Data.ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly DorvaLin.Core.DSL.Model.IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        private static readonly string IntentDefinitionId = "dorvalin.internal".AppendId("OpenDuplicateCheckDialog");

        private static readonly string FormId = "dorvalin.internal".AppendId("DuplicateCheck");
        
        /// <summary>
        /// Shared between OpenDuplicatesDialog and OnDismissed. Each dialog opening replaces it,
        /// and OnDismissed completes whichever instance is current at that moment.
        /// </summary>
        private TaskCompletionSource<DuplicateCheckResult> _taskCompletionSource;
        
        public AddressDuplicateCheckHandler(
            IBackend backend,
            INavigationDecisionService navigationDecisionService, 
            INavigationService navigationService, 
            ICoreDataObjectFactory coreDataObjectFactory, 
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _backend = backend;
            _navigationDecisionService = navigationDecisionService;
            _navigationService = navigationService;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }
        
        public Task<DuplicateCheckResult> AutomaticCheck(ICoreDataObject coreDataObject, IFormViewModel sourceForm)
        {
            return CheckDuplicatesInProgressTracker(coreDataObject, sourceForm, true);
        }

        public Task<DuplicateCheckResult> ManualCheck(ICoreDataObject coreDataObject, IFormViewModel sourceForm)
        {
            return CheckDuplicatesInProgressTracker(coreDataObject, sourceForm, false);
        }

        /// <summary>
        /// The lambda stores the result in a local, which is returned once the tracker's
        /// ExecuteAsync has finished; it stays null only if the delegate never ran.
        /// </summary>
        private async Task<DuplicateCheckResult> CheckDuplicatesInProgressTracker(ICoreDataObject coreDataObject, IFormViewModel sourceForm, bool isAutomaticCheck)
        {
            DuplicateCheckResult duplicateCheckResult = null;
            await sourceForm.ProgressTracker.ExecuteAsync(async () => duplicateCheckResult = await CheckDuplicates(coreDataObject, sourceForm, isAutomaticCheck));
            return duplicateCheckResult;
        }

        private async Task<DuplicateCheckResult> CheckDuplicates(ICoreDataObject coreDataObject, IFormViewModel sourceForm, bool isAutomaticCheck)
        {
            try
            {
                // The backend receives the wrapped data object rather than the core wrapper.
                DataObjectList candidatesForDuplicates = await _backend.GetDuplicatedAddressCandidates(coreDataObject.WrappedDataObject);
                
                if (!candidatesForDuplicates.Objects.Any())
                {
                    return new DuplicateCheckResult(DuplicateCheckResultType.NoDuplicatesFound, null);
                }
                
                return await OpenDuplicatesDialog(sourceForm, coreDataObject, candidatesForDuplicates, isAutomaticCheck);
            }
            catch (NoConnectionException e)
            {
                throw new DuplicateCheckException(Strings.ErrorMessageRequireInternetConnection, e);
            }
            catch (BackendException e)
            {
                throw new DuplicateCheckException(Strings.AddressDuplicateCheckFailed, e);
            }
        }

        private async Task<DuplicateCheckResult> OpenDuplicatesDialog(
            IFormViewModel sourceForm, 
            ICoreDataObject coreDataObject, 
            DataObjectList candidates, 
            bool isAutomaticCheck)
        {
            // Created before the type lookup so that OnDismissed always finds a source for this
            // call once navigation has happened.
            _taskCompletionSource = new TaskCompletionSource<DuplicateCheckResult>();
            
            // Without the Address type definition neither the mass data nor the summary override
            // can be built, so the check fails here before any navigation.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address, out IObjectTypeDefinition objectTypeDefinition))
            {
                throw new DuplicateCheckException(Strings.AddressDuplicateCheckFailed);
            }
            
            // The transition combines the intent and form definitions built in code, and the
            // options carry both the candidate data and the dismissal subscription that ends the
            // wait.
            NavigationRequest navigationRequest = _navigationDecisionService.CreateNavigationRequestFromTransition(
                sourceForm,
                new Transition(
                    CreateIntentDefinition(),
                    CreateFormDefinition(candidates, coreDataObject, isAutomaticCheck),
                    null),
                CreateNavigationOptions(candidates, objectTypeDefinition));
            _navigationService.Navigate(navigationRequest);

            // Control returns to the caller only when the dialog is dismissed and OnDismissed sets
            // the result on this source.
            return await InteractableTaskExecutor.YieldAndAwaitAsync(_taskCompletionSource);
        }

        private static IntentDefinition CreateIntentDefinition()
        {
            // The dialog opens as an overlay in the Read state, which is the only state
            // CreateFormDefinition defines.
            return new IntentDefinition(IntentDefinitionId, FormState.Read, DSL.Model.Intent.IntentType.Overlay, 0);
        }
        
        private FormDefinition CreateFormDefinition(DataObjectList candidates, ICoreDataObject coreDataObject, bool isAutomaticCheck)
        {
            ContextDefinition contextDefinition = new ContextDefinition();

            MassDataContextItemDefinition massDataContextItemDefinition = new MassDataContextItemDefinition();
            // Marked as imported so the dialog receives the context item that
            // CreateNavigationOptions exports as the main context.
            contextDefinition.Add(CONTEXTITEM_LIST, massDataContextItemDefinition, imported: true);

            List<ActionProperty> defaultViewActions = new List<ActionProperty>();
            List<ActionProperty> defaultCommands = new List<ActionProperty>();

            // A new address gets a cancel view action, while an existing one gets a close command
            // instead; the two never appear together.
            if (coreDataObject.IsNew)
            {
                defaultViewActions.Add(new CommandProperty("smartdesign.base.cancel"));
            }
            else
            {
                defaultCommands.Add(new CommandProperty("dorvalin.internal.Close", null, null, null, null, true, null));
            }

            // The save command is offered only when an automatic check runs on a new address. Its
            // label reads as apply when the edit is nested and uncommitted, otherwise as save.
            if (isAutomaticCheck && coreDataObject.IsNew)
            {
                string saveCommandLabel = coreDataObject.Editing.IsNestedAndUncommitted ? Strings.NestedEditApplyCommandLabel : Strings.DialogSave;
                defaultCommands.Add(new CommandProperty(COMMANDID_SAVE, null, null, saveCommandLabel, null, false, null));
            }
            
            FormDefinition formDefinition = new FormDefinition(FormId, "dorvalin.internal")
            {
                Context = contextDefinition
            };

            formDefinition.States = new Dictionary<FormState, StateDefinition>
            {
                {
                    FormState.Read,
                    new StateDefinition
                    {
                        Header = new DefaultHeaderDefinition
                        {
                            ViewActionDefaults = defaultViewActions,
                            ActionDefaults = defaultCommands,
                            Title = new ScriptableProperty<string>(Strings.AddressDuplicateCheckDialogTitle)
                        },
                        Content = new VerticalLayoutDefinition
                        {
                            Children = new List<IBaseWidgetDefinition>
                            {
                                CreateInfoMessage(candidates, coreDataObject),
                                new ListDefinition
                                {
                                    Name = WIDGET_LIST,
                                    DataSource = new MassDataContextItemProperty(CONTEXTITEM_LIST),
                                    EntryAction = new CommandProperty("dorvalin.internal.Apply")
                                },
                            }
                        }
                    }
                }
            };

            return formDefinition;
        }

        private NavigationOptions CreateNavigationOptions(DataObjectList candidates, IObjectTypeDefinition objectTypeDefinition)
        {
            // Exports the candidate list as the dialog's main context and subscribes OnDismissed
            // to FormDismissedEvent, which is what completes the pending task.
            return new NavigationOptions()
                .WithExportedContext(context => context.ExportMain(CreateContextItem(candidates, objectTypeDefinition)))
                .WithFormParameters(param => param.WithEventHandler<FormDismissedEvent>(OnDismissed));
        }
        
        private DataObjectWithCustomMassDataContextItem CreateContextItem(
            DataObjectList candidates, 
            IObjectTypeDefinition objectTypeDefinition)
        {
            // The candidates are wrapped as core mass data of the Address object type before the
            // synthetic fields are added to each object.
            ICoreMassData coreMassData = _coreDataObjectFactory.CreateCoreMassData(candidates, objectTypeDefinition.ObjectType);
            AddSpecialCaptionAndDescription(coreMassData, DUPLICATECHECK_CAPTION_FIELDNAME, DUPLICATECHECK_DESCRIPTION_FIELDNAME);

            // The override keeps the Address definition but swaps in the synthetic caption and
            // description fields for display.
            SummaryConfiguration summaryConfiguration = SummaryConfiguration.CreateWithOverride(objectTypeDefinition, new SummaryDefinition(DUPLICATECHECK_CAPTION_FIELDNAME, DUPLICATECHECK_DESCRIPTION_FIELDNAME));

            DataObjectWithCustomMassDataContextItem item = new DataObjectWithCustomMassDataContextItem(
                coreMassData.Objects,
                null,
                summaryConfiguration);
            
            // Initialized with a fresh, empty definition rather than the one added to the form's
            // context definition.
            item.Initialize(new MassDataContextItemDefinition());

            return item;
        }

        private void AddSpecialCaptionAndDescription(ICoreMassData candidates, FieldName captionFieldName, FieldName descriptionFieldName)
        {
            candidates.Objects.ForEach(coreDataObject => AddSpecialCaptionAndDescription(coreDataObject, captionFieldName, descriptionFieldName));
        }

        private void AddSpecialCaptionAndDescription(ICoreDataObject dataObject, FieldName captionFieldName, FieldName descriptionFieldName)
        {
            // For each candidate, caption joins full name and company name, and description joins
            // the standard email, zip and town, each with ", ". For example, a stored standard
            // address index of 2 reads Zip and Town at index 3.
            string fullName = dataObject[FieldNames.Address.FullName].GetValue<string>();
            string companyName = dataObject[FieldNames.Address.CompanyName].GetValue<string>();
            int standardEmailIndex = dataObject[FieldNames.Address.StandardEmailIndex].GetValue<int>();
            string standardEmail = dataObject[FieldNames.Address.Email.Index(standardEmailIndex)].GetValue<string>();
            int standardAddressIndex = dataObject[FieldNames.Address.StandardAddressIndex].GetValue<int>() + STANDARD_ADDRESS_INDEX_OFFSET;
            string zip = dataObject[FieldNames.Address.Zip.Index(standardAddressIndex)].GetValue<string>();
            string town = dataObject[FieldNames.Address.Town.Index(standardAddressIndex)].GetValue<string>();
            
            // The values are set on the wrapped data object, so they travel with the candidate
            // objects used by the exported context item.
            dataObject.WrappedDataObject.SetField(captionFieldName, StringUtil.Join(SEPARATOR, fullName, companyName));
            dataObject.WrappedDataObject.SetField(descriptionFieldName, StringUtil.Join(SEPARATOR, standardEmail, zip, town));
        }
        
        /// <summary>
        /// An existing address always gets the info text for existing records. A new address gets a
        /// single or multiple duplicate opening depending on candidate count, followed by the
        /// second part for new records.
        /// </summary>
        private MessageBlockDefinition CreateInfoMessage(DataObjectList candidates, ICoreDataObject coreDataObject)
        {
            if (!coreDataObject.IsNew)
            {
                return CreateMessageBlock(Strings.AddressDuplicateCheckInfoMessageForExisting, MessageBlockLevel.Info);
            }

            string messageStart = ((candidates.Objects.Count == 1) ? Strings.AddressDuplicateCheckInfoMessageFirstPartSingleDuplicate : Strings.AddressDuplicateCheckInfoMessageFirstPartMultipleDuplicates) + " " + Strings.AddressDuplicateCheckInfoMessageSecondPartForNew;
            
            // A root edit has no parent to affect, so the plain info message is enough and
            // descendants are not counted.
            if (coreDataObject.Editing.IsRoot)
            {
                return CreateMessageBlock(messageStart, MessageBlockLevel.Info);
            }

            // For a nested edit, uncommitted descendants decide the level: with none the message
            // stays info; with, say, 3 the formatted warning is appended after a blank line and
            // the block becomes a warning.
            int descendantCount = CountUncommittedChildren(coreDataObject);

            if (descendantCount <= 0)
            {
                return CreateMessageBlock(messageStart, MessageBlockLevel.Info);
            }
            
            string warning = string.Format(Strings.NestedEditDuplicateCheckSaveDescendantWarning, descendantCount);
            string message = messageStart + Environment.NewLine + Environment.NewLine + warning;

            return CreateMessageBlock(message, MessageBlockLevel.Warning);
        }

        private MessageBlockDefinition CreateMessageBlock(string message, MessageBlockLevel level = MessageBlockLevel.Info)
        {
            return new MessageBlockDefinition
            {
                Level = new ScriptableProperty<MessageBlockLevel>(level),
                Message = new ScriptableProperty<string>(message)
            };
        }

        /// <summary>
        /// Counts uncommitted nodes among all descendants of the editing node, not the node itself.
        /// For example, one uncommitted child that has one uncommitted child of its own, plus a
        /// committed sibling, gives 2.
        /// </summary>
        private int CountUncommittedChildren(ICoreDataObject coreDataObject)
        {
            int CountUncommittedChildrenOfNode(DorvaLin.Core.Framework.Data.Handler.Editing.ICoreEditingChildNode node)
            {
                return (node.IsUncommitted ? 1 : 0) + node.Children.Sum(CountUncommittedChildrenOfNode);
            }
            
            return coreDataObject.Editing.Node.Children.Sum(CountUncommittedChildrenOfNode);   
        }
        
        /// <summary>
        /// Completes the shared source with the translated result; returning a completed task keeps
        /// the handler synchronous.
        /// </summary>
        private Task OnDismissed(FormDismissedEvent dismissedEvent)
        {
            _taskCompletionSource.SetResult(Repackage(dismissedEvent.Result));
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// A result object from the dialog means a duplicate was chosen; a positive result without
        /// one means the user went on despite duplicates; a null or any other result counts as
        /// cancelled.
        /// </summary>
        private DuplicateCheckResult Repackage(ModalFormResult modalFormResult)
        {
            if (modalFormResult != null && modalFormResult.TryGetResultObject(out DataObjectResult resultObject))
            {
                return new DuplicateCheckResult(DuplicateCheckResultType.DuplicateSelected, resultObject.CoreDataObject);
            }

            if (modalFormResult != null && modalFormResult.Type == ModalFormResultType.Positive)
            {
                return new DuplicateCheckResult(DuplicateCheckResultType.DuplicateIgnored, null);
            }
            
            return new DuplicateCheckResult(DuplicateCheckResultType.Cancelled, null);
        }
    }
}
