/*
 * Handles radial menu items that create a new object linked to the execution context's source
 * object. It does this by running another command, identified by CommandDefinitionId, once with
 * freshly built NewLinkedCommandParameters. CanExecute depends only on that command existing and
 * on the target type's definition allowing creation; it never looks at a form or widget. Execution
 * requires data object editing to be available, loads the source object, and passes it on as the
 * parent. Subclasses vary the delegated command id, the target type and the initializers.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
    [HandlerForCommand("smartdesign.appointment.linkToNewAppointment")]
    [HandlerForCommand("smartdesign.appointment.menuitem_create_and_link_appointment")]
    [HandlerForCommand("smartdesign.opportunity.menuitem_new_linked_opportunity")]
    [HandlerForCommand("smartdesign.phonecall.menuitem_new_linked_phone_call")]
    [HandlerForCommand("smartdesign.todo.menuitem_create_and_link_todo")]
    public class CreateNewLinkedMenuItemCommandHandler : CommandHandler<NewLinkedCommandParameters>
    {
        private readonly ICommandDefinitionRepository _commandDefinitionRepository;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IWindowManager _windowManager;
        protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;
        private readonly IDataObjectRepository _dataObjectRepository;

        /// <summary>
        /// The default id is one of the ids NewLinkedCommandHandler is registered for. Through that
        /// handler, null initializers fall back to its initializer factory, and the parent set here
        /// skips its own parent lookup.
        /// </summary>
        protected virtual string CommandDefinitionId => "smartdesign.base.new_linked";

        /// <summary>
        /// Virtual so that subclasses can fix the target type instead of reading it from
        /// Parameters. The property is read again on every use, so lookups in overrides repeat.
        /// </summary>
        protected virtual ObjectType TargetObjectType => Parameters?.TargetObjectType;

        public CreateNewLinkedMenuItemCommandHandler(ICommandDefinitionRepository commandDefinitionRepository, ICommandHandlerFactory commandHandlerFactory, IAvailabilitySet availabilitySet, IWindowManager windowManager, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDataObjectRepository dataObjectRepository)
        {
            _commandDefinitionRepository = commandDefinitionRepository;
            _commandHandlerFactory = commandHandlerFactory;
            _availabilitySet = availabilitySet;
            _windowManager = windowManager;
            ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _dataObjectRepository = dataObjectRepository;
        }

        /// <summary>
        /// Returns only Executable or NotExecutable, based purely on CanCreateLinkedObject.
        /// </summary>
        public override CommandCanExecuteState CanExecute()
        {
            return CanCreateLinkedObject() ? CommandCanExecuteState.Executable : CommandCanExecuteState.NotExecutable;
        }

        private bool CanCreateLinkedObject()
        {
            // Checks that the delegated command is defined before any repository lookup. A null
            // target type also disables the item.
            if (!_commandDefinitionRepository.CommandExists(CommandDefinitionId) || TargetObjectType == null)
                return false;

            try
            {
                // An unknown type throws DefinitionNotFoundException, which is turned into false
                // below.
                var targetObjectTypeDefinition = ObjectTypeDefinitionRepository.ResolveByObjectType(TargetObjectType);
                return targetObjectTypeDefinition.CanCreate;
            }
            catch (DefinitionNotFoundException)
            {
                return false;
            }
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, Framework.Widget.WidgetViewModel sourceWidget)
        {
            // When editing is unavailable, an error dialog asking for an internet connection is
            // shown and nothing else runs.
            if (!_availabilitySet.DataObjectEditingAvailable)
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return;
            }

            ICompleteCoreDataObjectAccessor dataObjectAccessor;
            // Without a source object in the execution context there is no parent to link to, so
            // the command ends quietly.
            if (!ExecutionContext.TryGetSourceObject(out dataObjectAccessor))
                return;

            var ancestorCoreDataObject = await dataObjectAccessor.GetAsync(_dataObjectRepository);
            // A source object that cannot be loaded also ends the command without feedback.
            if (ancestorCoreDataObject == null)
                return;

            await CreateNewLinkedDataObject(ancestorCoreDataObject);
        }

        /// <summary>
        /// TargetObjectType is read once more here, so the target sent to the delegated command is
        /// whatever the property returns at this point. The parent object set here is the loaded
        /// source object.
        /// </summary>
        private CommandParameters CreateCommandParameters(ICoreDataObject ancestorCoreDataObject)
        {
            return new NewLinkedCommandParameters
            {
                TargetObjectType = TargetObjectType,
                DataObjectInitializers = CreateInitializers(ancestorCoreDataObject),
                ParentDataObject = ancestorCoreDataObject
            };
        }

        /// <summary>
        /// Virtual so that subclasses can change how the linked object is created.
        /// </summary>
        protected virtual async Task CreateNewLinkedDataObject(ICoreDataObject ancestorCoreDataObject)
        {
            var commandParameters = CreateCommandParameters(ancestorCoreDataObject);
            await ExecuteDeferredCommandAsync(commandParameters);
        }

        private async Task ExecuteDeferredCommandAsync(CommandParameters commandParameters)
        {
            // The same ExecutionContext is passed on, so the delegated handler sees the same
            // source object.
            await _commandHandlerFactory.ExecuteOnceAsync(CommandDefinitionId, ExecutionContext, commandParameters);
        }

        /// <summary>
        /// Returning null leaves the choice of initializers to the handler of the delegated
        /// command.
        /// </summary>
        protected virtual IDataObjectInitializerCollection CreateInitializers(ICoreDataObject ancestorCoreDataObject)
        {
            return null;
        }
    }
}
