/*
 * Sets up the query modifiers for the Gw back end: a Gw ordering modifier and, as the only filter
 * modifier, a date literal modifier that takes the backend session.
 */
using LorleRix.Backend.Services.Querying.Modifiers.Items;
using LorleRix.Backend.Session;

namespace LorleRix.Backend.Services.Querying.Modifiers
{
    public sealed class GwQueryModifierService : QueryModifierServiceBase
    {
        private readonly IBackendSession _backendSession;

        protected override IQueryOrderingModifier QueryOrderingModifier { get; } = new OrderingQueryModifierGw();

        public GwQueryModifierService(IBackendSession backendSession)
        {
            // Assigned before the next call, because the modifier built there receives this
            // session.
            _backendSession = backendSession;

            CreateQueryFilterModifiers();
        }

        protected override void CreateQueryFilterModifiers()
        {
            AddQueryFilterModifier(new DateLiteralQueryModifier(_backendSession));
        }
    }
}
