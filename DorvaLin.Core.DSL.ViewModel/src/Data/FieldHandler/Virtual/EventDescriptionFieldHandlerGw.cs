/*
 * Produces the description of Event objects on the Gw backend from their start and end, both
 * declared as dependencies and read in GetValue. The text itself comes from
 * EventUtils.FormatDescriptionField with the injected date formatter. Any change to that layout
 * therefore also changes the event registration description, which makes the same call.
 */
using System;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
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
	public class EventDescriptionFieldHandlerGw : ComputedFieldHandler<string>
	{
		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Event;

		public override FieldName FieldName => FieldNames.DefaultDescription;

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
			FieldNames.Event.Start,
			FieldNames.Event.End );

		public EventDescriptionFieldHandlerGw(
			IDateFormatter dateFormatter )
		{
			_dateFormatter = dateFormatter;
		}
		
		private readonly IDateFormatter _dateFormatter;

		/// <summary>
		/// The column uses the general description title, not an event-specific one.
		/// </summary>
		public override void ExtendFieldDefinition( FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition )
		{
			fieldDefinition.DisplayName = Strings.FieldTitleDescription;
		}

		protected override string GetValue( IDataObject dataObject, IDependentFields dependentFields )
		{
			// Either date may be null. Both are passed on as they are, including when only one is
			// set.
			DateTime? start = dependentFields.GetValue<DateTime?>( FieldNames.Event.Start );
			DateTime? end = dependentFields.GetValue<DateTime?>( FieldNames.Event.End );
			return EventUtils.FormatDescriptionField( _dateFormatter, start, end );
		}
	}
}
