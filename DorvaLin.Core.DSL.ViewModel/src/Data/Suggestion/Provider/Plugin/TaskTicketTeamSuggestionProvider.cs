/*
 * Offers, as team suggestions for tasks, the accessible groups named in the session's ticket
 * TicketGroups setting. The base class does the lookup, case-insensitive matching and sorting.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.Suggestion.Provider.Plugin
{
    [SuggestionProvider]
    public class TaskTicketTeamSuggestionProvider : TaskTicketGroupSuggestionProviderBase
    {
        private readonly ISession _session;

        public TaskTicketTeamSuggestionProvider(ISession session, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ICorePermissionOwnerRepository corePermissionOwnerRepository)
            : base(objectTypeDefinitionRepository, corePermissionOwnerRepository)
        {
            _session = session;
        }

        public override FieldName FieldName
        {
            get { return FieldNames.Task.TeamSuggestions; }
        }

        #region --- new Members ---

        protected override IEnumerable<string> GetAllowedGroupNames()
        {
            // Missing ticket settings or a null list become an empty sequence, so the base returns
            // no suggestions instead of failing on null.
            IEnumerable<string> groupNames = _session.Settings.Ticket?.TicketGroups;
            return groupNames ?? Enumerable.Empty<string>();
        }

        #endregion --- new Members ---
    }
}
