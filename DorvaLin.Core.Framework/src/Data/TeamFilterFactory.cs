/*
 * Builds team filters for an object type. It looks up in the object type definition repository
 * whether that type is user sensitive and passes that flag to TeamFilter.CreateWithEntries.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    public class TeamFilterFactory : ITeamFilterFactory
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public TeamFilterFactory(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public TeamFilter CreateDefault(ObjectTypeName objectTypeName, bool useDefaultObjectTypeRole = false)
        {
            // Same as CreateWithEntries, but with an empty entry list.
            return CreateWithEntries(objectTypeName, Enumerable.Empty<TeamFilterEntry>(), useDefaultObjectTypeRole);
        }

        public TeamFilter CreateWithEntries(ObjectTypeName objectTypeName, IEnumerable<TeamFilterEntry> teamFilterEntries, bool useDefaultObjectTypeRole = false)
        {
            // The repository is queried on every call; nothing is cached.
            var isUserSensitive = GetIsUserSensitive(_objectTypeDefinitionRepository, objectTypeName);

            return TeamFilter.CreateWithEntries(objectTypeName, teamFilterEntries, isUserSensitive, useDefaultObjectTypeRole);
        }

        private static bool GetIsUserSensitive(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ObjectTypeName objectTypeName)
        {
            try
            {
                // An object type with no definition is treated as not user sensitive instead of
                // failing; any other exception from the lookup reaches the caller.
                return objectTypeDefinitionRepository.ResolveByObjectTypeName(objectTypeName).IsUserSensitive;
            }
            catch (DefinitionNotFoundException)
            {
                return false;
            }
        }
    }
}
