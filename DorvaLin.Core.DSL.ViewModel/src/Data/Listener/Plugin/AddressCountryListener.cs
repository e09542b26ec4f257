/*
 * Before a new address is saved, clears each country field whose address has no street, zip or
 * town, so a country on its own is not stored. Existing records are saved unchanged.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;

using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	[CoreDataObjectListener(FieldNames.DataObject.Name.Address, EditingOnly = true)]
	public class AddressCountryListener : CoreDataObjectListenerBase
	{
		public override Task OnBeforeSave(ICoreDataObject coreDataObject)
		{
			if (!coreDataObject.IsNew)
			{
				return Task.CompletedTask;
			}

			ResetCountryFieldsForEmptyAddresses(coreDataObject);
			return Task.CompletedTask;
		}

		private void ResetCountryFieldsForEmptyAddresses(ICoreDataObject coreDataObject)
		{
			foreach (var index in FieldNames.Address.Country.FieldIndices)
			{
				ResetCountryFieldForEmptyAddress(coreDataObject, index);
			}
		}

		private void ResetCountryFieldForEmptyAddress(ICoreDataObject coreDataObject, int index)
		{
			var coreField = coreDataObject[FieldNames.Address.Country.Index(index)];
			// The field is left alone when the user lacks full rights to it, when it is already
			// empty, or when street, zip or town at the same index has a value. For example, a
			// country set at index 2 with those three empty is set to null.
			if (coreField.Right < FieldRight.Full || !HasValue(coreField)
				|| HasAddressValue(coreDataObject, index))
			{
				return;
			}

			coreDataObject[FieldNames.Address.Country.Index(index)].SetValue<string>(null);
		}

		private bool HasAddressValue(ICoreDataObject coreDataObject, int index)
		{
			return HasValue(coreDataObject, FieldNames.Address.Street.Index(index))
				|| HasValue(coreDataObject, FieldNames.Address.Zip.Index(index))
				|| HasValue(coreDataObject, FieldNames.Address.Town.Index(index));
		}

		private bool HasValue(ICoreDataObject coreDataObject, FieldName fieldName)
		{
			return HasValue(coreDataObject[fieldName]);
		}

		private bool HasValue(ICoreField coreField)
		{
			// Only null and empty count as no value; a whitespace-only string counts as a value.
			return !string.IsNullOrEmpty(coreField.GetValue<string>());
		}
	}
}
