/*
 * Builds a text value from a user field and a timestamp field, both named by subclasses. The
 * dependencies declare those two source fields for GetValue. The computed field takes its label
 * from the user field's definition.
 */
using System;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
   public abstract class AbstractUserAndTimestampFieldHandler : ComputedFieldHandler<string>
   {
		private readonly IDateFormatter _dateFormatter;

		protected abstract FieldName UserFieldName { get; }
		protected abstract FieldName TimestampFieldName { get; }

		#region Overrides of FieldHandlerBase

		public override DependentDataReferences Dependencies => DependentDataReferences.WithFields(UserFieldName, TimestampFieldName);

		#endregion

		protected AbstractUserAndTimestampFieldHandler(IDateFormatter dateFormatter)
		{
			_dateFormatter = dateFormatter;
		}

		protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
		{
			var user = dependentFields.GetValue<string>(UserFieldName);
			var timestamp = dependentFields.GetValue<DateTime?>(TimestampFieldName);

			// Only the timestamp decides the shape. With no timestamp, the user value is returned
			// unchanged and may be null. With a timestamp but a null user, the result starts with
			// ", ", because concatenation treats null as empty.
			if (timestamp != null)
			{
				var formattedTimestamp = _dateFormatter.FormatDateTime(timestamp, DateTimeFormatOption.Complete, DateTimeFormatLength.Short, true);
				return user + ", " + formattedTimestamp;
			}

			return user;
		}

		public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
		{
			base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);
			// If the object type defines no user field, the display name is left as the base call
			// set it.
			if (objectTypeDefinition.Fields.TryGetValue(UserFieldName, out var userFieldDefinition))
			{
				fieldDefinition.DisplayName = userFieldDefinition.DisplayName;
			}
		}
	}
}
