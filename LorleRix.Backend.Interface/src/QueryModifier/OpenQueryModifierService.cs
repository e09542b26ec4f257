/*
 * Assembles the query modifier pipeline for Open servers, matching the Gw one except for the
 * Open-specific ordering modifier. The constructor fills the list itself because the base
 * constructor doesn't call CreateQueryModifiers.
 */
using LorleRix.Backend.Interface.QueryModifier.Modifiers;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Interface.QueryModifier
{
    public sealed class OpenQueryModifierService : QueryModifierServiceBase
    {
        public OpenQueryModifierService(IServerDateTimeConverter serverDateTimeConverter) : base(serverDateTimeConverter)
        {
            CreateQueryModifiers();
        }

        protected override void CreateQueryModifiers()
        {
            AddQueryModifier(new DeactivatedContactsQueryModifier());
            AddQueryModifier(new OrderingQueryModifierOpen());
            AddQueryModifier(new DateLiteralQueryModifier(ServerDateTimeConverter));
        }
    }
}
