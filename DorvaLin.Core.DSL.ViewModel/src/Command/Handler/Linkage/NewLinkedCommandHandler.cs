/*
 * Creates a new data object of a target type and links it to a parent object, for the many
 * new-linked command ids registered on the class. IsExecutable and CreateAndLink resolve the
 * target type the same way, through GetTargetObjectType. They also share the rule that a form
 * carrying LinkSearchFormParameters is treated as a link search form. Executing builds a positive
 * NewDataObjectModalFormResult with initializers, parent object and initial field values. When
 * invoked from a link search form, that result dismisses the form. Otherwise it goes straight to
 * the link handler, which returns the created object. Subclasses can override how the target type
 * and initializers are obtained.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Form;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    [HandlerForCommand("smartdesign.base.new_linked")]
    [HandlerForCommand("smartdesign.appointment.new_linked")]
    [HandlerForCommand("smartdesign.opportunity.new_linked")]
    [HandlerForCommand("smartdesign.phonecall.new_linked")]
    [HandlerForCommand("smartdesign.productusage.new_linked_productusage")]
    [HandlerForCommand("smartdesign.project.new_linked")]
    [HandlerForCommand("smartdesign.receipts.new_linked")]
    [HandlerForCommand("smartdesign.serviceagreement.new_linked_serviceagreement")]
    [HandlerForCommand("smartdesign.task.new_linked")]
    [HandlerForCommand("smartdesign.time.new_linked_timerecord")]
    [HandlerForCommand("smartdesign.todo.new_linked")]
    public class NewLinkedCommandHandler : CommandHandler<NewLinkedCommandParameters>
    {
        /// <summary>
        /// Protected so that subclasses overriding CreateDataObjectInitializers or
        /// GetTargetObjectType can reach the factory and the repository.
        /// </summary>
        protected readonly IDataObjectInitializerFactory DataObjectInitializerFactory;
        protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;
        private readonly ILinkHandler _linkHandler;

        private readonly IDataObjectRepository _dataObjectRepository;

        public NewLinkedCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory, 
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler, IDataObjectRepository dataObjectRepository)
        {
            ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _linkHandler = linkHandler;
            _dataObjectRepository = dataObjectRepository;
            DataObjectInitializerFactory = dataObjectInitializerFactory;
        }

        /// <summary>
        /// Checks are ordered from cheapest to the repository lookups. Any failed check disables
        /// the command.
        /// </summary>
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            var targetObjectType = GetTargetObjectType(sourceForm, Parameters);
            if (targetObjectType == null)
                return false;

            // If sourceForm is null, the null-conditional chain yields null, so the AllowCreate
            // check is skipped.
            var searchFormParameters = sourceForm?.Parameters.GetCustomParameter<LinkSearchFormParameters>();
            // A link search form may forbid creation; when it does, the command is disabled even
            // if the object types would allow it.
            if (searchFormParameters != null && !searchFormParameters.AllowCreate)
                return false;

            // A record form that is being edited, or is in any mode other than Read, cannot start
            // a new linked object.
            if (sourceForm != null && sourceForm.IsRecordForm() && sourceForm.Mode != FormState.Read)
                return false;

            ObjectType sourceObjectType;
            if (!TryGetSourceObjectType(sourceForm, Parameters, searchFormParameters, out sourceObjectType))
                return false;
            ObjectTypeDefinition sourceObjectTypeDefinition;
            ObjectTypeDefinition targetObjectTypeDefinition;
            try
            {
                sourceObjectTypeDefinition = ObjectTypeDefinitionRepository.ResolveByObjectType(sourceObjectType);
                // ResolveByObjectType throws DefinitionNotFoundException when a type is unknown;
                // either failure makes the command not executable.
                targetObjectTypeDefinition = ObjectTypeDefinitionRepository.ResolveByObjectType(targetObjectType);
            }
            catch (DefinitionNotFoundException)
            {
                return false;
            }

            // The target definition must allow creation and the source definition must allow
            // linking to it. For example, a target that CanLinkTo accepts but whose CanCreate is
            // false stays disabled.
            return targetObjectTypeDefinition.CanCreate && sourceObjectTypeDefinition.CanLinkTo(targetObjectTypeDefinition);
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            await CreateAndLink(sourceForm, Parameters);
        }

        /// <summary>
        /// Values set on the parameters win over derived ones: preset initializers skip the
        /// factory, and a preset ParentDataObject skips FindParentDataObject. The returned object
        /// comes from the link handler. It is null when the result was handed back to a link search
        /// form instead.
        /// </summary>
        protected async Task<ICoreDataObject> CreateAndLink(IFormViewModel sourceForm, NewLinkedCommandParameters parameters, bool showCreateForm = true, bool interactive = true, CancellationTokenSource cancellationTokenSource = null)
        {
            var targetObjectType = GetTargetObjectType(sourceForm, parameters);
            var initializers = parameters?.DataObjectInitializers ?? CreateDataObjectInitializers(targetObjectType, sourceForm, parameters);

            var parentDataObject = parameters?.ParentDataObject ?? await FindParentDataObject(sourceForm);

            // The initial field values are copied into a new dictionary, so the modal result does
            // not share the parameters' dictionary instance. The same copy is also passed
            // separately to the link handler.
            var additionalFieldValues = parameters?.InitialFieldValues != null ? new Dictionary<FieldName, object>(parameters.InitialFieldValues) : null;

            var modalResult = new NewDataObjectModalFormResult(ModalFormResultType.Positive, initializers, targetObjectType)
            {
                ParentDataObject = parentDataObject,
                File = parameters?.FilePickerResult?.SingleFile,
                OpenAfterSaving = parameters?.OpenAfterSaving ?? false,
                AdditionalFieldValues = additionalFieldValues,
                ShowCreateForm = showCreateForm,
                IsInteractive = interactive
            };

            // When the source form is a link search form, the new-object result is returned to
            // whoever opened that form through DismissAsync, and nothing is created here.
            if (sourceForm?.Parameters.GetCustomParameter<LinkSearchFormParameters>() != null)
            {
                await sourceForm.DismissAsync(modalResult);
                return null;
            }

            // No form is passed to the link handler, so the outcome rests on the modal result
            // together with the copied field values and the optional cancellation source.
            return await _linkHandler.HandleLinkToResponse(null, modalResult, parameters, additionalFieldValues,cancellationTokenSource);
        }

        /// <summary>
        /// Precedence: explicit parameter first, then the root widget's main object type, then the
        /// object type of a primary mass-data context item. For example, with no TargetObjectType
        /// in the parameters and a root widget whose MainObjectType is set, that type is returned
        /// and the context is never consulted. Null means no target could be found.
        /// </summary>
        protected virtual ObjectType GetTargetObjectType(IFormViewModel sourceForm, NewLinkedCommandParameters parameters)
        {
            if (parameters?.TargetObjectType != null)
                return parameters.TargetObjectType;

            var objectTypeDefiningWidget = sourceForm?.RootWidget as IMainObjectTypeDefiningWidgetViewModel;
            if (objectTypeDefiningWidget?.MainObjectType != null)
                return objectTypeDefiningWidget.MainObjectType;

            DataObjectMassDataContextItem massDataItem;
            if (sourceForm?.Context?.TryGetPrimary(out massDataItem) == true)
                return massDataItem.ObjectType;

            return null;
        }

        /// <summary>
        /// Precedence: the parent data object's type, then the link search form's SourceObjectType,
        /// then the primary context item with a data object, and last a primary mass-data item with
        /// an object type. The first non-null value wins. Returns false only when all of them are
        /// missing.
        /// </summary>
        private bool TryGetSourceObjectType(IFormViewModel sourceForm, NewLinkedCommandParameters commandParameters, LinkSearchFormParameters linkSearchFormParameters, out ObjectType sourceObjectType)
        {
            sourceObjectType = commandParameters?.ParentDataObject?.ObjectType;

            if (sourceObjectType == null)
                sourceObjectType = linkSearchFormParameters?.SourceObjectType;

            if (sourceObjectType == null && sourceForm?.Context != null)
            {
                IContextItemWithDataObject dataObjectItem;
                if (sourceForm.Context.TryGetPrimary(out dataObjectItem))
                    sourceObjectType = dataObjectItem.ObjectType;

                IMassDataContextItemWithObjectType massDataItem;
                if (sourceObjectType == null && sourceForm.Context.TryGetPrimary(out massDataItem))
                    sourceObjectType = massDataItem.ObjectType;
            }

            return sourceObjectType != null;
        }

        /// <summary>
        /// A supported record form supplies its own data object without any repository call.
        /// Otherwise the execution context's source object is loaded asynchronously through the
        /// data object repository. When neither exists, the result is null and the modal result is
        /// built without a parent.
        /// </summary>
        private async Task<ICoreDataObject> FindParentDataObject(IFormViewModel sourceForm)
        {
            if (sourceForm != null && sourceForm.IsSupportedRecordForm())
                return sourceForm.GetCoreDataObjectFromRecordForm();

            ICompleteCoreDataObjectAccessor dataObjectAccessor;
            if (!ExecutionContext.TryGetSourceObject(out dataObjectAccessor))
                return null;

            return await dataObjectAccessor.GetAsync(_dataObjectRepository);
        }

        /// <summary>
        /// Override point for subclasses. Used only when the parameters carry no
        /// DataObjectInitializers of their own.
        /// </summary>
        protected virtual IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType, IFormViewModel sourceForm, NewLinkedCommandParameters parameters)
        {
            return DataObjectInitializerFactory.CreateInitializers(objectType, sourceForm);
        }
    }
}
