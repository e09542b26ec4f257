/*
 * Creates a new appointment record linked to the event currently shown when this command key
 * fires. The shared event base does the connection check, limits the command to events outside
 * edit mode and sets up the ancestor and link. This subclass only fixes the type to create, the
 * link attribute and the initializer set.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Event
{
	[HandlerForCommand("smartdesign.event.new_linked_appointment_for_event")]
    public class NewLinkedEventAppointmentCommandHandler : NewLinkedEventRecordCommandHandlerBase
    {
		/// <summary>
		/// Looked up by name in the definition repository when the base resolves which type to
		/// create.
		/// </summary>
		protected override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;

        /// <summary>
        /// Attribute that picks, among the source event's link definitions to appointments, the one
        /// the new record is attached through.
        /// </summary>
        protected override string LinkAttributeEventToRecord => "EV_APPOINTMENT";

        public NewLinkedEventAppointmentCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectInitializerFactory dataObjectInitializerFactory, IRecordNavigationFactory recordNavigationFactory, INavigationService navigationService, INavigationHelper navigationHelper, IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository, IDeviceInfoProvider deviceInfoProvider) : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory, dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper, scriptContextRepository, dataObjectRepository, deviceInfoProvider)
        {
        }

		protected override IDataObjectInitializerCollection CreateInitializers(IDataObjectInitializerFactory dataObjectInitializerFactory, ObjectType objectType)
		{
			// Initializers come from the factory's event-appointment set, keyed by the resolved
			// type and the command definition's InAppId.
			return dataObjectInitializerFactory.CreateEventAppointmentInitializers(objectType, Definition.InAppId);
		}
	}
}
