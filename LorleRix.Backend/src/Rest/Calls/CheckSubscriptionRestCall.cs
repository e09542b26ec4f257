/*
 * Describes a check of the subscription for one license type, mapping the subscription enum to the
 * license-type string used in the path.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	using Check = SubscriptionCheckResult;

	[RestPath("externalservice/{LicenseType}/subscription")]
	public class CheckSubscriptionRestCall : XrmRestCall<Check>
	{
		public string LicenseType { get; }

		public CheckSubscriptionRestCall(SubscriptionType subscriptionType)
		{
			// An enum value without a case here leaves LicenseType null.
			switch (subscriptionType)
			{
				case SubscriptionType.Echobot:
					LicenseType = "EBID_ECHOBOT";
					break;
				case SubscriptionType.EchoThema:
					LicenseType = "171";
					break;
				case SubscriptionType.EchoPresse:
					LicenseType = "379";
					break;
			}
		}
	}
}
