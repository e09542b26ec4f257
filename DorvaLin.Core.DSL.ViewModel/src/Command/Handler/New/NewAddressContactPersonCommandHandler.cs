/*
 * Creates a contact person for an existing company address by running the generic new-record
 * command with a pre-filled link to that company. CanExecute and ExecuteAsync each check that the
 * Address object type exists and can be created. CanExecute also requires a company object of that
 * type and no source form in Edit mode, while ExecuteAsync also needs data editing to be
 * available. The company comes from explicit parameters first, otherwise from the execution
 * context. It is then fed into the initializers and the link for the nested command, whose result
 * is returned unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    [HandlerForCommand( "smartdesign.address.new_contact_person" )]
    [HandlerForCommand( "smartdesign.address.customer.new_contact_person_for_customer" )]
    [HandlerForCommand( "smartdesign.address.supplier.new_contact_person_for_supplier" )]
    public class NewAddressContactPersonCommandHandler : CommandHandler<NewAddressContactPersonCommandParameters>
    {
        /// <summary>
        /// These services are held for the handler's lifetime. _commandHandlerFactory runs the
        /// nested generic new command, and _specialLinkDefinitionProvider supplies the
        /// company-to-contact-person link.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IDialogManager _dialogManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
        private readonly ISpecialLinkDefinitionProvider _specialLinkDefinitionProvider;
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        public NewAddressContactPersonCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IDialogManager dialogManager,
            IDataObjectRepository dataObjectRepository,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            ISpecialLinkDefinitionProvider specialLinkDefinitionProvider,
            ICommandHandlerFactory commandHandlerFactory )
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _availabilitySet = availabilitySet;
            _dialogManager = dialogManager;
            _dataObjectRepository = dataObjectRepository;
            _dataObjectInitializerFactory = dataObjectInitializerFactory;
            _specialLinkDefinitionProvider = specialLinkDefinitionProvider;
            _commandHandlerFactory = commandHandlerFactory;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // All five conditions must hold. The Edit test is negated equality, so a null
            // SourceForm compares unequal to Edit and still counts as executable; only a source
            // form actually in Edit mode blocks the command. The type comparison here uses
            // ObjectType itself, whereas ExecuteAsync compares by name.
            if( _objectTypeDefinitionRepository.TryGetObjectTypeDefinition( ObjectTypeNames.Address, out IObjectTypeDefinition addressObjectTypeDefinition ) &&
                addressObjectTypeDefinition.CanCreate &&
                TryGetCompanyCoreDataObject( out ICoreDataObject yetIncompleteCompanyCoreDataObject ) &&
                yetIncompleteCompanyCoreDataObject.ObjectType == addressObjectTypeDefinition.ObjectType &&
                !( ExecutionContext.SourceForm?.Mode == FormState.Edit ) )
            {
                return CommandCanExecuteState.Executable;
            }
            return CommandCanExecuteState.NotExecutable;
        }

        public override async Task<CommandResult> ExecuteAsync( CancellationToken cancellationToken = new CancellationToken() )
        {
            // The type checks are repeated so that execution does not depend on CanExecute having
            // been called just before.
            if( !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition( ObjectTypeNames.Address, out IObjectTypeDefinition addressObjectTypeDefinition ) ||
                !addressObjectTypeDefinition.CanCreate )
            {
                return CommandResult.Failure;
            }

            // Without editing availability, the user sees the connection-required error dialog and
            // the command fails before any company lookup.
            if( !_availabilitySet.DataObjectEditingAvailable )
            {
                this._dialogManager.ShowDialog( Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection );
                return CommandResult.Failure;
            }

            // A null here covers three cases: no company was found, the source is not a
            // complete-object accessor, or the load failed. Each ends in Failure.
            ICoreDataObject? companyCoreDataObject = await GetCompleteCompanyCoreDataObjectAsync();

            if( companyCoreDataObject == null ||
                companyCoreDataObject.ObjectType.Name != ObjectTypeNames.Address )
            {
                return CommandResult.Failure;
            }

            return await CreateContactPersonAsync( addressObjectTypeDefinition.ObjectType, companyCoreDataObject );
        }

        /// <summary>
        /// Explicit parameters win over the execution context's source object.
        /// </summary>
        private bool TryGetCompanyCoreDataObject( out ICoreDataObject? companyCoreDataObject )
        {
            companyCoreDataObject = Parameters?.CompanyCoreDataObject;

            if( companyCoreDataObject == null &&
                !ExecutionContext.TryGetSourceObject<ICoreDataObject>( out companyCoreDataObject ) )
            {
                return false;
            }

            // This line is reached when parameters supplied a company or the context lookup
            // succeeded. The null test keeps a successful lookup that produced null from counting
            // as found.
            return companyCoreDataObject != null;
        }

        private async Task<ICoreDataObject?> GetCompleteCompanyCoreDataObjectAsync()
        {
            // Explicit parameters are returned as they are, without loading anything; only the
            // context source goes through the accessor.
            ICoreDataObject? companyCoreDataObject = Parameters?.CompanyCoreDataObject;
            if( companyCoreDataObject != null )
            {
                return companyCoreDataObject;
            }

            // CanExecute accepts any ICoreDataObject source, but this path needs the source to be
            // an ICompleteCoreDataObjectAccessor; any other source yields null.
            if( ExecutionContext.TryGetSourceObject( out ICompleteCoreDataObjectAccessor? completeCoreDataObjectAccessor ) )
            {
                try
                {
                    // Any exception from the load is swallowed and becomes a null result, which
                    // ExecuteAsync reports as Failure instead of rethrowing.
                    return await completeCoreDataObjectAccessor.GetAsync( _dataObjectRepository );
                }
                catch( Exception )
                {
                    // fall-through
                }
            }
            return null;
        }

        private Task<CommandResult> CreateContactPersonAsync( ObjectType addressObjectType, ICoreDataObject companyCoreDataObject )
        {
            // Runs the generic new command once in the same execution context, overriding only its
            // parameters: the object type, the contact-person initializers and the initialization
            // parameters carrying the link. The nested command's result becomes this command's
            // result.
            return _commandHandlerFactory.ExecuteOnceAsync<NewCommandParameters>(
                "smartdesign.base.new",
                ExecutionContext,
                new CommandParametersOverride<NewCommandParameters>( parameters =>
                {
                    parameters.ObjectTypeToCreate = addressObjectType;
                    parameters.Initializers = CreateInitializers( addressObjectType, companyCoreDataObject );
                    parameters.InitializationParameters = CreateInitializationParameters( companyCoreDataObject );
                } ) );
        }

        private IDataObjectInitializerCollection CreateInitializers( ObjectType addressObjectType, ICoreDataObject companyCoreDataObject )
        {
            // The company object is passed along with the type and Definition.InAppId, so the
            // initializer set is built for this specific company.
            return _dataObjectInitializerFactory.CreateContactPersonInitializers( addressObjectType, companyCoreDataObject, Definition.InAppId );
        }

        private IDataObjectInitializationParameters CreateInitializationParameters( ICoreDataObject companyCoreDataObject )
        {
            // Seeds the builder with Parameters?.InitializationParameters, which is null when no
            // parameters were passed to this command.
            DataObjectInitializationParametersBuilder builder = new DataObjectInitializationParametersBuilder( Parameters?.InitializationParameters );
            ICoreLinkDefinition? companyToContactPersonLinkDefinition = _specialLinkDefinitionProvider.GetCompanyToContactPersonLinkDefinition( companyCoreDataObject );
            // When the provider has no link definition for this company, the builder gets no link
            // and builds the parameters without one.
            if( companyToContactPersonLinkDefinition != null )
            {
                builder.AddLink( companyCoreDataObject, companyToContactPersonLinkDefinition );
            }

            return builder.Build();
        }
    }
}
