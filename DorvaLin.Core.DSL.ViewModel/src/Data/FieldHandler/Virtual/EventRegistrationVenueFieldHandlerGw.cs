/*
 * Finds the venue of an event registration on the Gw backend by loading the related event
 * asynchronously. GetValueAsync reads the event GUID and the appointment-registration flag from
 * the declared dependencies. It then picks one of two lookups: the event itself, or the event
 * linked to an appointment. Both lookups request only the event's Venue field and turn any
 * exception into a null venue.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.Backend;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	[VirtualFieldHandler( Backend = XrmBackend.Gw )]
	public class EventRegistrationVenueFieldHandlerGw : AsyncComputedFieldHandler<string>
	{
		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.EventRegistration;
		
		public override FieldName FieldName => FieldNames.EventRegistration.Venue;

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
			FieldNames.EventRegistration.EventGuid,
			FieldNames.EventRegistration.IsAppointmentRegistration );

		public EventRegistrationVenueFieldHandlerGw( IMainThreadDispatcher mainThreadDispatcher, IBackend backend )
			: base( mainThreadDispatcher )
		{
			_backend = backend;
		}
		
		private readonly IBackend _backend;

		public override void ExtendFieldDefinition( FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition )
		{
			fieldDefinition.DisplayName = Strings.FieldTitleRegistrationVenue;
		}

		protected override ValueTask<string> GetValueAsync( IDataObject dataObject, IDependentFields dependentFields )
		{
			var eventGuid = dependentFields.GetValue<GUID>( FieldNames.EventRegistration.EventGuid );
			// Without a GUID there is nothing to load. A completed null result is returned with no
			// backend call.
			if ( eventGuid == null )
			{
				return new ValueTask<string>( default(string) );
			}

			// A null flag counts as false, so the GUID is then treated as an event GUID.
			return dependentFields.GetValue<bool?>( FieldNames.EventRegistration.IsAppointmentRegistration ) ?? false
				? GetEventVenueFromAppointmentGuidAsync( eventGuid )
				: GetEventVenueFromEventGuidAsync( eventGuid );
		}

		private async ValueTask<string> GetEventVenueFromEventGuidAsync( GUID eventGuid )
		{
			try
			{
				var eventDataObject = await _backend.GetDataObject( 
					ObjectTypeNames.Event,
					eventGuid,
					false,
					false,
					false,
					new[] { FieldNames.Event.Venue } );

				// A null event object gives a null venue through the null-conditional access.
				return eventDataObject?.GetField<string>( FieldNames.Event.Venue );
			}
			catch
			{
				// Any exception from the backend call ends as null, so it never reaches the
				// caller.
				return null;
			}
		}

		private async ValueTask<string> GetEventVenueFromAppointmentGuidAsync( GUID appointmentGuid )
		{
			try
			{
				// Here the GUID names an appointment. The event is reached by following the
				// EV_APPOINTMENT link from that appointment.
				var eventDataObject = await _backend.GetLinkedDataObject(
					ObjectTypeNames.Appointment,
					appointmentGuid,
					ObjectTypeNames.Event,
					new LinkQueryDescription
					{
						Attribute = "EV_APPOINTMENT"
					},
					false,
					new[]
					{
						FieldNames.Event.Venue
					} );

				return eventDataObject?.GetField<string>( FieldNames.Event.Venue );
			}
			catch
			{
				return null;
			}
		}
	}
}
