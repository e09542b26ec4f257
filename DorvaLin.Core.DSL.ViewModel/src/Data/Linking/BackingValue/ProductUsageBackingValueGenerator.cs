/*
 * Builds the display text for a linked product usage. It shows the product's display value and
 * appends the serial number in brackets when the session's ticket setting enables it and a serial
 * number exists.
 */
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking.BackingValue;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking.BackingValue
{
	[CustomBackingValueGenerator("ITDPRODUSAGE")]
	public class ProductUsageBackingValueGenerator : CustomBackingValueGeneratorBase
	{
		private readonly ISession _session;

		public ProductUsageBackingValueGenerator(ISession session)
		{
			_session = session;
		}

		protected override string GenerateValue(ICoreDataObject linkedCoreDataObject, IFieldDefinition linkFieldDefinition)
		{
			string productId = linkedCoreDataObject[FieldNames.ProductUsage.Product].DisplayValue;
			// Without a product nothing is shown, even when a serial number is set.
			if (string.IsNullOrWhiteSpace(productId))
			{
				return string.Empty;
			}
			// With serial numbers turned off in the ticket settings, the serial field is not read
			// at all.
			if (!_session.Settings.Ticket.ShowSerialNumber)
			{
				return productId;
			}

			string serialNumber = linkedCoreDataObject[FieldNames.ProductUsage.SerialNumber].DisplayValue;
			if (string.IsNullOrWhiteSpace(serialNumber))
			{
				return productId;
			}
			// For example, product P with serial S gives "P [S]".
			return productId + " [" + serialNumber + "]";
		}
	}
}
