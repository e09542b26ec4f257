/*
 * Picks the calendar data source for an object type name. It returns null when the type has no
 * definition, when the type cannot be read, or when the name is not one of the four handled here.
 * Each call builds a new source from the services injected into the constructor. The time record
 * source takes a different set of those services than the other three.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources
{
    public class GwCalendarDataSourceFactory : ICalendarDataSourceFactory
    {
        private readonly IBackend _backend;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ITeamFilterFactory _teamFilterFactory;
        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;

        /// <summary>
        /// The injected services are stored without null checks and handed to each data source that
        /// Create builds.
        /// </summary>
        public GwCalendarDataSourceFactory(
            IBackend backend,
            IFieldResolverService fieldResolverService,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            ITeamFilterFactory teamFilterFactory,
            ICorePermissionOwnerRepository corePermissionOwnerRepository)
        {
            _backend = backend;
            _fieldResolverService = fieldResolverService;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _teamFilterFactory = teamFilterFactory;
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
        }

        public ICalendarDataSource Create(ObjectTypeName objectTypeName)
        {
            // The definition and read check runs before the name is matched. A name listed below
            // still yields null if its type is undefined or not readable.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out var objectTypeDef) ||
                !objectTypeDef.CanRead) return null;

            // A C# string switch compares exactly, so the converted name must match these
            // upper-case literals character for character.
            switch ((string)objectTypeName)
            {
                case "APPOINTMENT":
                    // This factory differs from the TortaVel one only in the appointment source it
                    // creates.
                    return new GwAppointmentCalendarDataSource(_backend, _coreDataObjectFactory, _teamFilterFactory);
                case "HOLIDAY":
                    return new HolidayCalendarDataSource(_backend, _coreDataObjectFactory, _teamFilterFactory);
                case "GWPHONECALL":
                    return new PhoneCallCalendarDataSource(_backend, _coreDataObjectFactory, _teamFilterFactory);
                case "ITDTIME":
                    // This source builds its own team filter and resolves its own fields, so it
                    // takes the field resolver, definition repository and permission owner
                    // repository instead of the team filter factory.
                    return new TimeRecordCalendarDataSource(_backend, _fieldResolverService, _objectTypeDefinitionRepository, _coreDataObjectFactory, _corePermissionOwnerRepository);
            }

            // A readable type with no case above also ends here.
            return null;
        }
    }
}
