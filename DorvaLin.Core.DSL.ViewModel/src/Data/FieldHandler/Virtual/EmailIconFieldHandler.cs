/*
 * Picks the icon URL for e-mail objects from the declared HasAttachments dependency. A true value
 * gives the type icon's "attachment" variant, and anything else gives the plain type icon.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
	[VirtualFieldHandler]
	public class EmailIconFieldHandler : ComputedFieldHandler<string>
	{
		public override ObjectTypeName ObjectTypeName => ObjectTypeNames.EMail;

		public override FieldName FieldName => FieldNames.DefaultIcon;

		public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields( FieldNames.EMail.HasAttachments );

		protected override string GetValue( IDataObject dataObject, IDependentFields dependentFields )
		{
			// A missing or null HasAttachments value counts as false, so such mails get the plain
			// icon.
			if ( dependentFields.GetValue<bool?>( FieldNames.EMail.HasAttachments ) ?? false )
			{
				return CrossIconUrls.CreateObjectTypeIconUrl( dataObject.ObjectTypeName, "attachment" );
			}

			return CrossIconUrls.CreateObjectTypeIconUrl( dataObject.ObjectTypeName );
		}
	}
}
