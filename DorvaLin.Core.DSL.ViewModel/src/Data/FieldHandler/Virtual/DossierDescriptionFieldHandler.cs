/*
 * Builds the description of a summary row from a sort date and a plus-info text on the data
 * object. GetValue first resolves which field holds the sort date. It does this through the
 * session's dossier mixed-list mappings and the object type definitions. It then formats that date
 * and appends the plus-info. Nothing is cached, so the mapping is resolved again on each call.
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
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	public class DossierDescriptionFieldHandler : SummaryObjectFieldHandler
	{
		private readonly IDateFormatter _dateFormatter;

		private readonly ISession _session;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

		public override FieldName FieldName => FieldNames.DefaultDescription;

		public DossierDescriptionFieldHandler( IDateFormatter dateFormatter, ISession session, IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
		{
			_dateFormatter = dateFormatter;

			_session = session;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
		}

		public override void ExtendFieldDefinition( FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition )
		{
			fieldDefinition.DisplayName = Strings.FieldTitleDescription;
		}

		protected override string GetValue( IDataObject dataObject )
		{
			var sortFieldDefinition = GetSortFieldDefinition( dataObject );

			DateTime? sortDateFieldValue = GetFieldValue<DateTime?>( dataObject, FieldNames.Dossier.SortDate, sortFieldDefinition );
			string plusInfo = GetStringFieldValue( dataObject, FieldNames.Dossier.PlusInfo );

			string description = "";

			if ( sortDateFieldValue.HasValue )
			{
				// The sort field's own date-time format is used only when its definition was found
				// and the value is not an appointment start or end at exactly midnight. Otherwise
				// only the date is shown, so an appointment starting at 00:00 shows no time.
				if ( sortFieldDefinition != null && !IsAppointmentStartingOrEndingAtMidnight( dataObject, sortFieldDefinition.FieldName, sortDateFieldValue.Value ) )
				{
					description = _dateFormatter.FormatDateTime( sortDateFieldValue, sortFieldDefinition.DateTimeFormatOption, DateTimeFormatLength.Short, true );
				}
				else
				{
					description = _dateFormatter.FormatDateTime( sortDateFieldValue, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short, true );
				}
			}

			// A plus-info of "-" counts as empty. For example, date text "D" with plus-info "Room
			// 2" gives "D - Room 2". No date gives "Room 2", and neither gives "".
			if ( !string.IsNullOrEmpty( plusInfo ) && !plusInfo.Equals( "-", StringComparison.OrdinalIgnoreCase ) )
			{
				description = string.IsNullOrEmpty( description ) ? plusInfo : description + " - " + plusInfo;
			}

			return description;
		}
		
		/// <summary>
		/// Returns null when there are no mappings, the object type has no mapping or its sort
		/// field is null, the type definition is unknown, or the field is not defined on it.
		/// </summary>
		private IFieldDefinition GetSortFieldDefinition( IDataObject dataObject )
		{
			FieldName sortFieldName = null;
			if ( _session.Settings.Dossier?.MixedListMappings != null &&
				_session.Settings.Dossier.MixedListMappings.TryGetValue( dataObject.ObjectTypeName, out var mapping))
			{
				sortFieldName = mapping.SortDate;
			}

			if ( sortFieldName == null )
			{
				return null;
			}

			if ( !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition( dataObject.ObjectTypeName, out var objectTypeDefinition ))
			{
				return null;
			}

			return objectTypeDefinition.Fields.TryGetValue( sortFieldName, out var fieldDefinition ) ? fieldDefinition : null;
		}
		
		/// <summary>
		/// True only for appointments whose sort field is StartDt or EndDt and whose time of day is
		/// exactly zero.
		/// </summary>
		private bool IsAppointmentStartingOrEndingAtMidnight( IDataObject dataObject, FieldName fieldName, DateTime sortDateValue )
		{
			if ( dataObject.ObjectTypeName != ObjectTypeNames.Appointment )
			{
				return false;
			}

			if ( fieldName != FieldNames.StartDt && fieldName != FieldNames.EndDt )
			{
				return false;
			}

			return sortDateValue.TimeOfDay == TimeSpan.Zero;
		}
	}
}
