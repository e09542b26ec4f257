/*
 * Fills a phone call's dialled number from the caller whenever the customer short-info link
 * targets an address. The base class subscribes to that link value's Changed event when the data
 * object is set. An added address link loads its target object and asks the backend-specific
 * subclass for a number, while any other change to an address link clears the dialled number. The
 * Gw subclass reads the phone slot named by the stored standard-phone index. The Open subclass
 * takes the first non-empty number from a fixed list of slots.
 */
using System.Linq;
using System.Threading.Tasks;

using VelreRa.Extensions;

using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Listener;

using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    public abstract class PhoneCallAddressQuickInfoListenerBase : CoreDataObjectListenerBase
    {
        protected abstract bool TryGetCallerPhoneNumber(ICoreDataObject callerCoreDataObject, out string phoneNumber);

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            var customerShortInfoLink = coreDataObject[FieldNames.PhoneCall.CustomerShortInfoLink].GetValue<ILinkValue>();
            // If the field holds no link value, nothing is subscribed and this listener never
            // updates the dialled number.
            if (customerShortInfoLink == null)
            {
                return;
            }

            customerShortInfoLink.Changed += OnCallerChanged;
        }

        private void OnCallerChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            // A null link compares as a non-address name and is skipped. Links to other object
            // types are ignored for both add and remove.
            if (eventArgs.Link?.TargetObjectType.Name != ObjectTypeNames.Address)
            {
                return;
            }

            if (eventArgs.Change == CoreLinkChange.Added)
            {
                // Runs without awaiting, so the handler returns at once and the dialled number is
                // set later, once the target has loaded.
                HandlerCallerSet(coreDataObject, eventArgs.Link).Forget();
            }
            else
            {
                // Every non-Added change to an address link clears the number to an empty string,
                // not null.
                HandlerCallerRemoved(coreDataObject);
            }
        }

        private async Task HandlerCallerSet(
            ICoreDataObject coreDataObject,
            ICoreLink link)
        {
            ICoreDataObject callerCoreDataObject = await link.GetTargetCoreDataObjectAsync();
            if (callerCoreDataObject == null)
            {
                return;
            }

            // When no number is found, any existing dialled number is kept.
            if (TryGetCallerPhoneNumber(callerCoreDataObject, out var callerPhoneNumber))
            {
                coreDataObject[FieldNames.PhoneCall.DialledNumber].SetValue(callerPhoneNumber);
            }
        }

        private void HandlerCallerRemoved(ICoreDataObject coreDataObject)
        {
            coreDataObject[FieldNames.PhoneCall.DialledNumber].SetValue(string.Empty);
        }
    }

    [CoreDataObjectListener("GWPHONECALL", EditingOnly = true, Backend = XrmBackend.Gw)]
    public class PhoneCallAddressQuickInfoListenerGw : PhoneCallAddressQuickInfoListenerBase
    {
        protected override bool TryGetCallerPhoneNumber(
            ICoreDataObject callerCoreDataObject,
            out string phoneNumber)
        {
            phoneNumber = null;

            // The value stored at StandardPhoneIndex slot 1 picks the Phone slot. For example, 3
            // reads Phone slot 3, while a null index leaves the number null and returns false.
            var standardPhoneIndex = callerCoreDataObject[FieldNames.Address.StandardPhoneIndex.Index(1)].GetValue<int?>();
            if (standardPhoneIndex.HasValue)
            {
                phoneNumber = callerCoreDataObject[FieldNames.Address.Phone.Index(standardPhoneIndex.Value)].GetValue<string>();
            }

            return !string.IsNullOrEmpty(phoneNumber);
        }
    }

    [CoreDataObjectListener("GWPHONECALL", EditingOnly = true, Backend = XrmBackend.Open)]
    public class PhoneCallAddressQuickInfoListenerOpen : PhoneCallAddressQuickInfoListenerBase
    {
        protected override bool TryGetCallerPhoneNumber(
            ICoreDataObject callerCoreDataObject,
            out string phoneNumber)
        {
            // Slots are tried in array order. For example, if slot 4 is empty and slot 7 is
            // filled, slot 7 is used and slots 10, 2 and 3 are not read.
            phoneNumber = DefaultPhoneIndices
                .Select(index => FieldNames.Address.Phone.Index(index))
                .Select(fieldName => callerCoreDataObject[fieldName].GetValue<string>())
                .FirstOrDefault(number => !string.IsNullOrEmpty(number));

            return !string.IsNullOrEmpty(phoneNumber);
        }

        private static readonly int[] DefaultPhoneIndices = { 4, 7, 10, 2, 3 };
    }
}
