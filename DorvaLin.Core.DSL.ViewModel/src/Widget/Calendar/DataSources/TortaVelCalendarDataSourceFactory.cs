/*
 * Maps a calendar object type name to the data source that loads that type. Create first checks
 * that the type's definition exists and is readable, then matches on the raw name. Each call
 * builds a new source from the dependencies injected once through the constructor. Unknown,
 * unreadable or unmatched types yield null.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Team;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources
{
    public class TortaVelCalendarDataSourceFactory : ICalendarDataSourceFactory
    {
        /// <summary>
        /// These dependencies are held only to be passed into new sources; the type definition
        /// repository is also used directly for the readability check in Create.
        /// </summary>
        private readonly IBackend _backend;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ITeamFilterFactory _teamFilterFactory;
        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;

        public TortaVelCalendarDataSourceFactory(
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

        /// <summary>
        /// Returns a fresh instance on every call, so callers never share a source.
        /// </summary>
        public ICalendarDataSource Create(ObjectTypeName objectTypeName)
        {
            // Null means the type is unknown or not readable by the user; callers get no data
            // source in that case.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out var objectTypeDef) ||
                !objectTypeDef.CanRead) return null;

            // Mirrors GwCalendarDataSourceFactory except that appointments use the TortaVel source.
            // Keep both case lists in step.
            switch ((string)objectTypeName)
            {
                case "APPOINTMENT":
                    // For example, a readable "APPOINTMENT" type yields this source with its extra
                    // appointment fields, while an unreadable one has already returned null above.
                    return new TortaVelAppointmentCalendarDataSource(_backend, _coreDataObjectFactory, _teamFilterFactory);
                case "HOLIDAY":
                    return new HolidayCalendarDataSource(_backend, _coreDataObjectFactory, _teamFilterFactory);
                case "GWPHONECALL":
                    return new PhoneCallCalendarDataSource(_backend, _coreDataObjectFactory, _teamFilterFactory);
                case "ITDTIME":
                    // Time records take a different set of dependencies: the field resolver, the
                    // type definition repository and the permission owner repository instead of
                    // the team filter factory.
                    return new TimeRecordCalendarDataSource(_backend, _fieldResolverService, _objectTypeDefinitionRepository, _coreDataObjectFactory, _corePermissionOwnerRepository);
            }

            // Readable types without a calendar source also return null.
            return null;
        }
    }
}
