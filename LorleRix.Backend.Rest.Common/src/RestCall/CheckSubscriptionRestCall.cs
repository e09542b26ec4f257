/*
 * Maps a subscription type to the license identifier that fills the {LicenseType} segment of the
 * subscription-check path.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/externalservice/{LicenseType}/subscription")]
    public class CheckSubscriptionRestCall : XrmRestCall<SubscriptionCheckResult>
    {
        public string LicenseType { get; }

        public CheckSubscriptionRestCall(SubscriptionType subscriptionType)
        {
            // For example, EchoBot gives the path /externalservice/EBID_ECHOBOT/subscription. Any
            // enum value without a case leaves LicenseType null.
            switch (subscriptionType)
            {
                case SubscriptionType.EchoBot:
                    LicenseType = "EBID_ECHOBOT";
                    break;
                case SubscriptionType.Kundenbeteiligung:
                    LicenseType = "171";
                    break;
                case SubscriptionType.BeteiligungsFrage:
                    LicenseType = "379";
                    break;
            }
        }

    }
}
