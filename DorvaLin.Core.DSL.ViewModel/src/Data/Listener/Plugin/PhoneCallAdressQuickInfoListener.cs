/*
 * For GWPHONECALL records being edited, this listener watches the customer short-info link. When
 * an address is linked, its standard phone number is loaded and written into the dialled number;
 * when the address link changes in any other way, the dialled number is cleared.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.Backend.Interface.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
	[CoreDataObjectListener("GWPHONECALL")]
	public class PhoneCallAdressQuickInfoListener : CoreDataObjectListenerBase
	{
		private readonly IDataObjectRepository _dataObjectRepository;
		private const int DEFAULT_PHONESTR_INDEX = 4;

		public PhoneCallAdressQuickInfoListener(IDataObjectRepository dataObjectRepository)
		{
			_dataObjectRepository = dataObjectRepository;
		}

		public override void OnDataObjectSet(ICoreDataObject coreDataObject)
		{
			// Only editing objects subscribe, so read-only records never react to link changes.
			if (!coreDataObject.IsEditingObject)
			{
				return;
			}

			var link = (coreDataObject[FieldNames.PhoneCall.CustomerShortInfoLink].GetValue<ILinkValue>());
			if (link == null)
			{
				return;
			}

			link.Changed += OnCallerChanged;
		}

		private void OnCallerChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
		{
			// A null link yields a null type name, which never matches the address type, so the
			// handler ignores it.
			var objectType = eventArgs.Link?.TargetObjectType.Name;
			if (objectType != ObjectTypeNames.Address)
			{
				return;
			}

			if (eventArgs.Change == CoreLinkChange.Added)
			{
				// The lookup is not awaited, so the dialled number is written only after the
				// address has loaded.
				HandlerCallerSet(coreDataObject, eventArgs.Link).Forget();
				return;
			}

			HandlerCallerRemoved(coreDataObject);
		}

		private async Task HandlerCallerSet(ICoreDataObject coreDataObject, ICoreLink link)
		{
			ICoreDataObject addressCoreDataObject;
			try
			{
				addressCoreDataObject = await _dataObjectRepository.GetAsync(link.TargetObjectType, link.TargetGuid);
			}
			catch (Exception)
			{
				// When the address cannot be loaded, the error is dropped and the dialled number
				// keeps its value.
				return;
			}

			// The standard phone index is read from slot 1; if it is empty, the default is used,
			// so the lookup reads Phone.Index(4).
			var standardPhoneIndex = addressCoreDataObject[FieldNames.Address.StandardPhoneIndex.Index(1)].GetValue<int?>() ?? DEFAULT_PHONESTR_INDEX;
			var phoneStr = addressCoreDataObject[FieldNames.Address.Phone.Index(standardPhoneIndex)].GetValue<string>();
			// An empty slot leaves the dialled number to any fallback that is set elsewhere.
			if (string.IsNullOrEmpty(phoneStr))
			{
				return;
			}

			coreDataObject[FieldNames.PhoneCall.DialledNumber].SetValue(phoneStr);
		}

		private void HandlerCallerRemoved(ICoreDataObject coreDataObject)
		{
			coreDataObject[FieldNames.PhoneCall.DialledNumber].SetValue(string.Empty);
		}
	}
}
