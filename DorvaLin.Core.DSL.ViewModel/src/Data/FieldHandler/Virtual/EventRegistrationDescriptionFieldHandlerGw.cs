/*
 * Produces the description of event registration objects on the Gw backend from the registration's
 * own start and end fields, declared as dependencies. Formatting is shared with the event
 * description handler through EventUtils.FormatDescriptionField. So both show the same text for
 * the same pair of dates.
 */
using System;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	[VirtualFieldHandler( Backend = XrmBackend.Gw )]
	public class EventRegistrationDescriptionFieldHandlerGw : ComputedFieldHandler<string>
	{
		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.EventRegistration;

		public override FieldName FieldName => FieldNames.DefaultDescription;

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
			FieldNames.EventRegistration.Start,
			FieldNames.EventRegistration.End );

		public EventRegistrationDescriptionFieldHandlerGw( 
			IDateFormatter dateFormatter )
		{
			_dateFormatter = dateFormatter;
		}

		private readonly IDateFormatter _dateFormatter;
		
		/// <summary>
		/// Sets the shared description title as the column name.
		/// </summary>
		public override void ExtendFieldDefinition( FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition )
		{
			fieldDefinition.DisplayName = Strings.FieldTitleDescription;
		}

		protected override string GetValue( IDataObject dataObject, IDependentFields dependentFields )
		{
			// Start and end stay nullable. A registration without dates is still handed to the
			// formatter rather than returning early.
			DateTime? start = dependentFields.GetValue<DateTime?>( FieldNames.EventRegistration.Start );
			DateTime? end = dependentFields.GetValue<DateTime?>( FieldNames.EventRegistration.End );
			return EventUtils.FormatDescriptionField( _dateFormatter, start, end );
		}
	}
}
