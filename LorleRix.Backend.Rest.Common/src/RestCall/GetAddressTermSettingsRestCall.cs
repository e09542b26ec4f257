/*
 * Requests the address salutation settings for one language and checks the language code when the
 * call is built.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/address/salutation/{LanguageCode}")]
    public class GetAddressTermSettingsRestCall : XrmRestCall<AddressTermSettings>
    {
        private string LanguageCode { get; }

        public GetAddressTermSettingsRestCall(string languageCode)
        {
            // A null code gives a null length, which is not 2, so null throws just like "DEU" or
            // "D"; "DE" passes. Only the length is checked, not the letters.
            if(languageCode?.Length != 2)
            {
                throw new System.ArgumentException("LanguageCode should have length of 2. Eg: DE, HU, EN");
            }

            LanguageCode = languageCode;
        }
    }
}
