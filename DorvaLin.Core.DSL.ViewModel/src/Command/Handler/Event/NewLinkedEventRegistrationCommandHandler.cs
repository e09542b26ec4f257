/*
 * Creates a new registration record linked to the currently shown event when its command key
 * fires. The shared event base supplies the connection check, the enablement for events outside
 * edit mode and the ancestor and link setup. This subclass fixes the created type, the link
 * attribute and which initializers run.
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
	[HandlerForCommand("smartdesign.event.new_linked_registration_for_event")]
    public class NewLinkedEventRegistrationCommandHandler : NewLinkedEventRecordCommandHandlerBase
    {
		/// <summary>
		/// Looked up by name when the base resolves the type to create; if it is missing, no type
		/// is resolved.
		/// </summary>
		protected override ObjectTypeName ObjectTypeName => ObjectTypeNames.EventRegistration; 

        /// <summary>
        /// Chooses, among the source event's link definitions to registrations, the one tagged with
        /// this attribute.
        /// </summary>
        protected override string LinkAttributeEventToRecord => "EV_REGISTRATION";
        
        public NewLinkedEventRegistrationCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAvailabilitySet availabilitySet, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectInitializerFactory dataObjectInitializerFactory, IRecordNavigationFactory recordNavigationFactory, INavigationService navigationService, INavigationHelper navigationHelper, IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository, IDeviceInfoProvider deviceInfoProvider) : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory, dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper, scriptContextRepository, dataObjectRepository, deviceInfoProvider)
        {
        }

		protected override IDataObjectInitializerCollection CreateInitializers(IDataObjectInitializerFactory dataObjectInitializerFactory, ObjectType objectType)
		{
			// Uses the factory's event-registration initializer set for the resolved type and the
			// command definition's InAppId.
			return dataObjectInitializerFactory.CreateEventRegistrationInitializers(objectType, Definition.InAppId);
		}
	}
}
