/*
 * Requests the address salutation settings for one language, with the language code placed
 * directly in the REST path.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/address/salutation/{LanguageCode}")]
    public class GetAddressTermSettingsRestCall : XrmRestCall<AddressTermSettings>
    {
        private string LanguageCode { get; }

        public GetAddressTermSettingsRestCall(string languageCode)
        {
            // A null code also fails, because null is not equal to 2. Only the length is checked,
            // so "de" passes unchanged.
            if (languageCode?.Length != 2)
            {
                throw new ArgumentException("LanguageCode should have length of 2. Eg: DE, HU, EN");
            }

            LanguageCode = languageCode;
        }
    }
}
