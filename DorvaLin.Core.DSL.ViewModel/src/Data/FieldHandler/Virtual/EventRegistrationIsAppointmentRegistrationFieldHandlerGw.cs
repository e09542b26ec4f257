/*
 * Computes a flag for event registrations on the Gw backend. It tells whether the registration
 * type's assigned value is the second entry of its possible values. Only the RegistrationType
 * dependency is read.
 */
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	[VirtualFieldHandler( Backend = XrmBackend.Gw )]
	public class EventRegistrationIsAppointmentRegistrationFieldHandlerGw : ComputedFieldHandler<bool>
	{
		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.EventRegistration;

		public override FieldName FieldName => "IS_APPOINTMENT_REGISTRATION";

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields( FieldNames.EventRegistration.RegistrationType );

		protected override bool GetValue( IDataObject dataObject, IDependentFields dependentFields )
		{
			var registrationType = dependentFields.GetValue<Framework.Data.ValueType.ISuggestedValue>( FieldNames.EventRegistration.RegistrationType );
			// A missing registration type gives false instead of an error.
			if ( registrationType == null )
			{
				return false;
			}

			var possibleValues = registrationType.PossibleValues;
			// Only the first assigned value counts. The result is false when possible values are
			// null or fewer than two, or when nothing is assigned. For example, a list with one
			// possible value never matches.
			var assignedValue = registrationType.Values?.FirstOrDefault();

			// WebClient: Appointment == Index 1
			return possibleValues != null && assignedValue != null && possibleValues.Count > 1 && possibleValues.GetByIndex( 1 ).Equals( assignedValue );
		}
	}
}
