/*
 * Kinds of subscription; there are no explicit numbers, so values follow declaration order from 0.
 */
namespace LorleRix.DomainEntity
{
    public enum SubscriptionType
    {
        EchobotGwLicense,

        EchobotUvzLicense,

        ExchangeSync,

        Echobot,

        EchoThema,

        EchoPresse,

        Notification,

        Capture
    }
}
