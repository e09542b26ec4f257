/*
 * Creates a new record linked to an event appointment by extending NewLinkedCommandHandler in
 * three places. It refuses to run without a server connection, supplies event-appointment
 * initializers for the new record, and tries an attributed link definition before falling back to
 * the base resolution. Creating and linking the record is otherwise left to the base class.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    [HandlerForCommand("smartdesign.event.new_linked_appointment_for_event")]
    public class NewLinkedEventAppointmentCommandHandler : NewLinkedCommandHandler
    {
        private readonly IWindowManager _windowManager;
        private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public NewLinkedEventAppointmentCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, Base.Availability.IAvailabilitySet availabilitySet, IWindowManager windowManager, IDataObjectRepository dataObjectRepository, Framework.Command.ICommandHandlerFactory commandHandlerFactory, IDataObjectInitializerFactory dataObjectInitializerFactory, IDeviceInfoProvider deviceInfoProvider)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, dataObjectRepository, commandHandlerFactory)
        {
            _windowManager = windowManager;
            _dataObjectInitializerFactory = dataObjectInitializerFactory;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // Without a server connection, an error dialog is awaited and Failure is returned
            // before base.ExecuteAsync runs, so nothing is created.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            return await base.ExecuteAsync(cancellationToken);
        }

        protected override IDataObjectInitializerCollection CreateCustomInitializers(ObjectType targetObjectType)
        {
            // The initializers are built for the target type together with the InAppId of this
            // command's Definition.
            return _dataObjectInitializerFactory.CreateEventAppointmentInitializers(targetObjectType, Definition.InAppId);
        }

        protected override ICoreLinkDefinition ResolveLinkDefinition(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType)
        {
            // Looks up an attributed link definition on the source record using the literal
            // "EV_APPOINTMENT" and two null arguments; the base class's resolution is used only
            // when that lookup fails.
            if (!sourceCoreDataObject.Links.TryResolveAttributedLinkDefinition(targetObjectType, "EV_APPOINTMENT", null, null, out var linkDefinition))
            {
                return base.ResolveLinkDefinition(sourceCoreDataObject, targetObjectType);
            }

            return linkDefinition;
        }
    }
}
