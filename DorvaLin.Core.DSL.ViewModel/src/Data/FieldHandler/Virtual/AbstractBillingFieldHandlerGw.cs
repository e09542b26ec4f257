/*
 * Builds a read-only text value from a date field and a user field, both named by subclasses. The
 * declared dependencies list those two fields so that GetValue receives them. The result is the
 * formatted date, then ", ", then the user. The subclass's display name is applied to the field
 * definition.
 */
using System;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
   public abstract class AbstractBillingFieldHandlerGw : ComputedFieldHandler<string>
   {
		private readonly IDateFormatter _dateFormatter;

		protected abstract FieldName ToBeFormattedFieldName { get; }
		protected abstract FieldName UserFieldName { get; }
		protected abstract string DisplayName { get; }

		#region Overrides of FieldHandlerBase

		public override DependentDataReferences Dependencies => DependentDataReferences.WithFields(ToBeFormattedFieldName, UserFieldName);

		#endregion

		protected AbstractBillingFieldHandlerGw(IDateFormatter dateFormatter)
		{
			_dateFormatter = dateFormatter;
		}

		protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
		{
			var toBeFormattedDateTime = dependentFields.GetValue<DateTime?>(ToBeFormattedFieldName);
			var user = dependentFields.GetValue<string>(UserFieldName);
			// Both parts are required. A present date with an empty user gives null rather than a
			// value ending in ", ".
			if(toBeFormattedDateTime == null || string.IsNullOrEmpty(user))
			{
				return null;
			}

			return _dateFormatter.FormatDateTime(toBeFormattedDateTime, DateTimeFormatOption.Complete, DateTimeFormatLength.Short,
					true) + ", " + user;
		}

		public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
		{
			base.ExtendFieldDefinition(fieldDefinition, objectTypeDefinition);
			fieldDefinition.DisplayName = DisplayName;
		}
	}
}
