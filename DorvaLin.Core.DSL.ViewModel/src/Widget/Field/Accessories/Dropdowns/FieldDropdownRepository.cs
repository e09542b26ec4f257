/*
 * Picks a dropdown view model for a field based on its object type name and field name. The
 * address company-name field gets the Uvz search dropdown only when the session setting and the
 * server's Uvz endpoints are both enabled. The appointment-group field of an appointment gets a
 * group dropdown. Every other field gets null. The injected services are only passed on to these
 * view models, and each call creates a new instance.
 */
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns.Modules;
using LorleRix.Backend;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns
{
    internal class FieldDropdownRepository : IFieldDropdownRepository
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;
        private readonly IBackend _backend;
        private readonly ISession _session;
        private readonly IWindowManager _windowManager;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ICountryRepository _countryRepository;

        public FieldDropdownRepository(
            IMainThreadDispatcher mainThreadDispatcher,
            IDelayedExecutorFactory delayedExecutorFactory,
            IBackend backend,
            ISession session,
            IWindowManager windowManager,
            IServerFeatureSet serverFeatureSet,
            ICountryRepository countryRepository)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _delayedExecutorFactory = delayedExecutorFactory;
            _backend = backend;
            _session = session;
            _windowManager = windowManager;
            _serverFeatureSet = serverFeatureSet;
            _countryRepository = countryRepository;
        }

        public IFieldDropdownViewModel GetDropdown(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition)
        {
            // If the company-name field matches but the Uvz conditions fail, the else-if is
            // skipped and the method returns null.
            if (objectTypeDefinition.ObjectType.Name == ObjectTypeNames.Address && fieldDefinition.FieldName == FieldNames.Address.CompanyName)
            {
                // Both the user's session setting and the server feature must be true; either one
                // alone is not enough.
                if (_session.Settings.General.UvzEnabled && _serverFeatureSet.UvzEndpoints.IsAvailable)
                {
                    return new AddressUvzSearchDropdownViewModel(_mainThreadDispatcher, _delayedExecutorFactory, _backend, _windowManager, _countryRepository);
                }
            }
            else if (objectTypeDefinition.ObjectType.Name == ObjectTypeNames.Appointment && fieldDefinition.FieldName == FieldNames.Appointment.AppointmentGroup)
            {
                return new EventAppointmentGroupDropdownViewModel(_mainThreadDispatcher, _delayedExecutorFactory, _backend);
            }
            // Null means the field has no special dropdown.
            return null;
        }
    }
}
