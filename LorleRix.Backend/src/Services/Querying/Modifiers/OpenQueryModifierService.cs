/*
 * Sets up the query modifiers for the Open back end: an Open ordering modifier and three filter
 * modifiers, for date literals, selection values and user fields, each given the backend session.
 */
using LorleRix.Backend.Services.Querying.Modifiers.Items;
using LorleRix.Backend.Session;

namespace LorleRix.Backend.Services.Querying.Modifiers
{
    public sealed class OpenQueryModifierService : QueryModifierServiceBase
    {
        private readonly IBackendSession _backendSession;

        protected override IQueryOrderingModifier QueryOrderingModifier { get; } = new OrderingQueryModifierOpen();

        public OpenQueryModifierService(IBackendSession backendSession)
        {
            _backendSession = backendSession;

            CreateQueryFilterModifiers();
        }

        protected override void CreateQueryFilterModifiers()
        {
            // Modifiers are added in this order; _backendSession must already be set, so the
            // constructor assigns it before calling this method.
            AddQueryFilterModifier(new DateLiteralQueryModifier(_backendSession));
            AddQueryFilterModifier(new SelectionValueQueryModifierOpen(_backendSession));
            AddQueryFilterModifier(new UserFieldQueryModifierOpen(_backendSession));
        }
    }
}
