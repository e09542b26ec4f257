/*
 * Assembles the query modifier pipeline for Gw servers: deactivated-address exclusion, then
 * Gw-specific ordering, then date-literal conversion. The constructor has to fill the list itself
 * because the base constructor never calls CreateQueryModifiers.
 */
using LorleRix.Backend.Interface.QueryModifier.Modifiers;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Interface.QueryModifier
{
    public sealed class GwQueryModifierService : QueryModifierServiceBase
    {
        public GwQueryModifierService(IServerDateTimeConverter serverDateTimeConverter) : base(serverDateTimeConverter)
        {
            CreateQueryModifiers();
        }

        protected override void CreateQueryModifiers()
        {
            AddQueryModifier(new DeactivatedContactsQueryModifier());
            AddQueryModifier(new OrderingQueryModifierGw());
            AddQueryModifier(new DateLiteralQueryModifier(ServerDateTimeConverter));
        }
    }
}
