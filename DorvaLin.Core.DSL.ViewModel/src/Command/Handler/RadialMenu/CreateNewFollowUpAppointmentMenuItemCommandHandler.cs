/*
 * Offers a radial-menu command that creates a follow-up appointment from an existing appointment
 * record. CanExecute makes a quick check on the source object in the execution context.
 * ExecuteAsync repeats the same checks on the fully loaded record before it acts. If the record's
 * type needs the sync record service, the user must first confirm in a yes/no dialog. The new
 * record is then made by the generic "smartdesign.base.new" command, which gets initializers and
 * the source appointment as direct ancestor through a parameter override.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
    [HandlerForCommand("smartdesign.appointment.menuitem_follow_up_appointment")]
    public class CreateNewFollowUpAppointmentMenuItemCommandHandler : CommandHandler
    {
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IDialogManager _dialogManager;
        private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        public CreateNewFollowUpAppointmentMenuItemCommandHandler(IDataObjectRepository dataObjectRepository, IDialogManager dialogManager, 
            IDataObjectInitializerFactory dataObjectInitializerFactory, ICommandHandlerFactory commandHandlerFactory)
        {
            _dataObjectRepository = dataObjectRepository;
            _dialogManager = dialogManager;
            _dataObjectInitializerFactory = dataObjectInitializerFactory;
            _commandHandlerFactory = commandHandlerFactory;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // Enabled only when the context holds a source object whose type name is Appointment
            // and whose type definition exists and allows creation. The null check before
            // CanCreate makes a missing definition give NotExecutable instead of an exception.
            return (ExecutionContext.TryGetSourceObject(out ICoreDataObject sourceCoreDataObject) &&
                sourceCoreDataObject.ObjectType.Name == LorleRix.DomainEntity.ObjectTypeNames.Appointment &&
                sourceCoreDataObject.ObjectTypeDefinition != null && sourceCoreDataObject.ObjectTypeDefinition.CanCreate)
                    ? CommandCanExecuteState.Executable
                    : CommandCanExecuteState.NotExecutable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            ICoreDataObject sourceCoreDataObject = await GetSourceCoreDataObjectAsync().ConfigureAwait(false);

            // The CanExecute checks are repeated on the record loaded here. A null record, from a
            // missing accessor or a failed load, ends as Failure.
            if (sourceCoreDataObject == null || sourceCoreDataObject.ObjectType.Name != LorleRix.DomainEntity.ObjectTypeNames.Appointment || sourceCoreDataObject.ObjectTypeDefinition == null
                || !sourceCoreDataObject.ObjectTypeDefinition.CanCreate)
                return CommandResult.Failure;

            // SyncInfo may be null. The ?. chain compared with == true treats a missing SyncInfo
            // as not needing the service, so no dialog is shown in that case.
            if (sourceCoreDataObject.ObjectTypeDefinition?.SyncInfo?.IsUseOfSyncRecordServiceRequired == true && 
                !await AskForExchangeSyncRecordCreation().ConfigureAwait(false))
                return CommandResult.Failure;

            return await CreateFollowUpAppointmentAsync(sourceCoreDataObject).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the complete record through the accessor found in the context. If there is no
        /// accessor it returns null. Any exception thrown while loading is swallowed and also
        /// turned into null, which ExecuteAsync reports as Failure.
        /// </summary>
        private async Task<ICoreDataObject> GetSourceCoreDataObjectAsync()
        {
            try
            {
                return ExecutionContext.TryGetSourceObject<ICompleteCoreDataObjectAccessor>(
                    out ICompleteCoreDataObjectAccessor completeCoreDataObjectAccessor)
                    ? await completeCoreDataObjectAccessor.GetAsync(_dataObjectRepository).ConfigureAwait(false)
                    : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private async Task<bool> AskForExchangeSyncRecordCreation()
        {
            var dialog = DialogBuilder.CreateDialog(Strings.RadialMenuFollowupAppointment, Strings.FollowupAppointmentConfirmationDialog)
                .WithPositiveAction(Strings.DialogYesButtonText)
                .WithNegativeAction(Strings.DialogNoButtonText)
                .Build();

            DialogResult result = await _dialogManager.ShowDialogAsync(dialog).ConfigureAwait(false);

            // Only the Yes button confirms; No or any other dialog result stops creation.
            return result == DialogResult.Positive;
        }

        private async Task<CommandResult> CreateFollowUpAppointmentAsync(ICoreDataObject sourceCoreDataObject)
        {
            // The factory builds the initializers for the source's object type and this
            // definition's InAppId. The new record uses the same type, so a follow-up stays an
            // appointment.
            var initializers = _dataObjectInitializerFactory.CreateFollowUpAppointmentInitializers(sourceCoreDataObject.ObjectType, Definition.InAppId);
            var initializationParameters = new DataObjectInitializationParametersBuilder(null)
                .SetDirectAncestor(_dataObjectRepository, sourceCoreDataObject)
                .Build();

            // The generic new command's result becomes this command's result. The override
            // replaces only the type, the initializers and the initialization parameters on its
            // parameters.
            return await _commandHandlerFactory.ExecuteOnceAsync<NewCommandParameters>("smartdesign.base.new", ExecutionContext,
                new CommandParametersOverride<NewCommandParameters>(parameters =>
                {
                    parameters.ObjectTypeToCreate = sourceCoreDataObject.ObjectType;
                    parameters.Initializers = initializers;
                    parameters.InitializationParameters = initializationParameters;
                }),
                CancellationToken.None).ConfigureAwait(false);
        }
    }
}
