/*
 * Builds the car-info text of expense objects on the Gw backend from the used-car text and the
 * private flag. It labels the column with the used-car field's display name.
 */
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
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
	public class ExpensesCarInfoStringFieldHandler : ComputedFieldHandler<string>
	{
		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Expenses;

		public override FieldName FieldName => FieldNames.Expenses.CarInfoString;

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields( FieldNames.Expenses.UsedCar, FieldNames.Expenses.Private );

		protected override string GetValue( IDataObject dataObject, IDependentFields dependentFields )
		{
			var usedCar = dependentFields.GetValue<string>( FieldNames.Expenses.UsedCar );
			// When the private flag is true, the localized private text is added in parentheses. A
			// null flag counts as false.
			var privPart = (dependentFields.GetValue<bool?>( FieldNames.Expenses.Private ) ?? false) ? $"({Strings.ExpensesCarInfoStringFieldPrivatePart})" : "";
			// Trim removes the space left by an empty part. For example, car "VW" not private
			// gives "VW", and no car but private gives just the parenthesized text.
			return $"{usedCar} {privPart}".Trim();
		}

		public override void ExtendFieldDefinition( FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition )
		{
			base.ExtendFieldDefinition( fieldDefinition, objectTypeDefinition );

			// The display name is copied only when the object type defines the UsedCar field.
			// Otherwise whatever the base call set stays.
			if ( objectTypeDefinition.Fields.TryGetValue( FieldNames.Expenses.UsedCar, out var usedCarFieldDefinition ) )
			{
				fieldDefinition.DisplayName = usedCarFieldDefinition.DisplayName;
			}
		}
	}
}
