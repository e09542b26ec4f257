/*
 * Makes an address read-only while its Deactivated flag is true; a null flag counts as false, so
 * the address stays writable.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	[CoreDataObjectListener(FieldNames.DataObject.Name.Address)]
	public class AddressDeactivatedListener : CoreDataObjectListenerBase
	{
		public override bool OnWritableQueried(ICoreDataObject coreDataObject)
		{
			return !coreDataObject[LorleRix.DomainEntity.FieldNames.Address.Deactivated].GetValue<bool?>().GetValueOrDefault();
		}
	}
}
