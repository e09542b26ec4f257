/*
 * Fills an appointment's empty location from its linked address while the appointment is edited
 * and marked out of office. The listener subscribes to the out-of-office field and to parent
 * changes in the project-management hierarchy. Either event checks the flag and the location, then
 * defers an async fill. That fill finds the address parent's GUID, loads the address through the
 * repository and writes "zip town, street" into the location field. The last loaded address and
 * its GUID are cached across events so an unchanged link is not fetched again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("APPOINTMENT", EditingOnly = true)]
    public class AppointmentAutoLocationListener : CoreDataObjectListenerBase
    {
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IWindowManager _windowManager;
        private readonly ISpecialHierarchyProvider _specialHierarchyProvider;
        /// <summary>
        /// Field handles are taken from the first data object seen and kept for the listener's
        /// lifetime.
        /// </summary>
        private ICoreField _outOfOfficeField;
        private ICoreField _locationField;
        /// <summary>
        /// Cached address object and the GUID of the address parent last found;
        /// GetPrimaryLinkedAddressDataObjectFromRepositoryAsync reuses the object while the two
        /// agree.
        /// </summary>
        private ICoreDataObject _currentPrimaryAddressLink;
        /// <summary>
        /// Set only in OnCreate; while null, GetAddressAsString returns null, so nothing is filled.
        /// </summary>
        private ICoreDataObject _coreDataObject;
        private GUID _currentPrimaryLinkedAddressGuid;

        private static FieldName OutOfOfficeFieldName => (FieldName) "CASAWAY";
        private static FieldName LocationFieldName => (FieldName) "GISDESCRIPTION";

        public AppointmentAutoLocationListener(IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IWindowManager windowManager, ISpecialHierarchyProvider specialHierarchyProvider)
        {
            _dataObjectRepository = dataObjectRepository;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _windowManager = windowManager;
            _specialHierarchyProvider = specialHierarchyProvider;
        }

        /// <summary>
        /// Subscribes to the out-of-office field once, and to parent changes whenever the
        /// project-management hierarchy exists on the object.
        /// </summary>
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            RegisterToOutOfOfficeFieldChanges(coreDataObject);
            if (coreDataObject.Hierarchies.TryGetHierarchy(_specialHierarchyProvider.ProjectManagementHierarchyId, out var hierarchy))
            {
                hierarchy.ParentsChanged += OnParentsChanged;
            }

            if (_locationField == null)
            {
                _locationField = coreDataObject[LocationFieldName];
            }
        }

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;

            base.OnCreate(coreDataObject);
        }

        private void OnParentsChanged(object sender, CoreHierarchicalParentsChangedEventArgs eventArgs)
        {
            // A change without new parents leaves the cached GUID untouched.
            var parents = eventArgs.NewParents;
            if (parents == null)
            {
                return;
            }

            // Overwrites the cached GUID with the new address parent, or with null when the new
            // parents have no address.
            _currentPrimaryLinkedAddressGuid = GetAddressParentGuidFromParents(parents);
            if (_currentPrimaryLinkedAddressGuid != null)
            {
                UpdateAppointmentLocation(eventArgs);
            }
        }

        private void RegisterToOutOfOfficeFieldChanges(ICoreDataObject coreDataObject)
        {
            if (_outOfOfficeField == null)
            {
                _outOfOfficeField = coreDataObject[OutOfOfficeFieldName];
                _outOfOfficeField.ValueChanged += OutOfOfficeFieldOnValueChanged;
            }
        }

        private void OutOfOfficeFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            UpdateAppointmentLocation(eventArgs);
        }

        /// <summary>
        /// Shared by both event paths; it returns early unless a fill is both wanted and needed.
        /// </summary>
        private void UpdateAppointmentLocation(CoreDataChangedEventArgs eventArgs)
        {
            var outOfOffice = _outOfOfficeField?.GetValue<bool>();
            var location = _locationField?.GetValue<string>();
            // Proceeds when the flag is true or when no out-of-office field exists; an explicit
            // false stops here.
            if (outOfOffice.HasValue && !outOfOffice.Value)
            {
                return;
            }

            // A location already entered is never overwritten.
            if (!string.IsNullOrEmpty(location))
            {
                return;
            }

            // The address lookup is async, so it runs through the event's deferral instead of
            // inside the handler.
            eventArgs.ExecuteDeferral(SetAppointmentLocationAsync);
        }

        private async Task SetAppointmentLocationAsync()
        {
            var addressAsString = await GetAddressAsString();
            if (!string.IsNullOrEmpty(addressAsString))
            {
                _locationField.SetValue(addressAsString);
                ShowLocationWasAutoFilledNotification();
            }
        }

        private async Task<string> GetAddressAsString()
        {
            if (_coreDataObject == null)
            {
                return null;
            }

            // The cached GUID from the last parent change is used first; only when its text is
            // empty are the hierarchy's current parents queried.
            GUID primaryLinkedAddressGuid = _currentPrimaryLinkedAddressGuid;
            if (string.IsNullOrEmpty((string) primaryLinkedAddressGuid))
            {
                primaryLinkedAddressGuid = await GetAddressParentGuidFromCurrentParentsAsync();
            }

            ICoreDataObject primaryLinkedAddressDataObject =
                await GetPrimaryLinkedAddressDataObjectFromRepositoryAsync(primaryLinkedAddressGuid);
            if (primaryLinkedAddressDataObject == null)
            {
                return null;
            }

            return BuildAddressFromCoreDataObject(primaryLinkedAddressDataObject);
        }

        /// <summary>
        /// A null GUID yields null. The cached object is returned when its GGUID still equals the
        /// cached GUID. Otherwise the address is loaded and both caches are replaced with it.
        /// </summary>
        private async Task<ICoreDataObject> GetPrimaryLinkedAddressDataObjectFromRepositoryAsync(GUID guid)
        {
            if (guid == null)
            {
                return null;
            }

            if (PrimaryAddressLinkDataObjectNotChanged())
            {
                return _currentPrimaryAddressLink;
            }

            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address,
                out ObjectType addressObjectType))
            {
                return null;
            }

            var address = await _dataObjectRepository.GetAsync(addressObjectType, guid);
            _currentPrimaryAddressLink = address;
            _currentPrimaryLinkedAddressGuid = address.GGUID;

            return address;
        }

        private async Task<GUID> GetAddressParentGuidFromCurrentParentsAsync()
        {
            if (!_coreDataObject.Hierarchies.TryGetHierarchy(_specialHierarchyProvider.ProjectManagementHierarchyId, out ICoreHierarchy hierarchy))
            {
                return null;
            }

            ICoreHierarchicalParents parents = await hierarchy.GetParentsAsync();
            return GetAddressParentGuidFromParents(parents);
        }

        /// <summary>
        /// Returns the GUID of the first parent whose object type is Address, or null if none
        /// matches.
        /// </summary>
        private GUID GetAddressParentGuidFromParents(ICoreHierarchicalParents parents)
        {
            return parents.FirstOrDefault(parent => parent.ObjectType.Name.Equals(ObjectTypeNames.Address))
                ?.Guid;
        }

        private bool PrimaryAddressLinkDataObjectNotChanged()
        {
            return _currentPrimaryAddressLink != null &&
                   _currentPrimaryAddressLink.GGUID.Equals(_currentPrimaryLinkedAddressGuid);
        }

        /// <summary>
        /// Needs street, town and zip of the first address slot; for example "10115", "Berlin" and
        /// "Main St 1" give "10115 Berlin, Main St 1", while any empty part yields null and leaves
        /// the location unset.
        /// </summary>
        private string BuildAddressFromCoreDataObject(ICoreDataObject coreDataObject)
        {
            string street = coreDataObject[FieldNames.Address.Street.Index(1)]?.DisplayValue;
            string town = coreDataObject[FieldNames.Address.Town.Index(1)]?.DisplayValue;
            string zip = coreDataObject[FieldNames.Address.Zip.Index(1)]?.DisplayValue;

            if (string.IsNullOrEmpty(street) || string.IsNullOrEmpty(town) || string.IsNullOrEmpty(zip))
            {
                return null;
            }

            return zip + " " + town + ", " + street;
        }

        private void ShowLocationWasAutoFilledNotification()
        {
            var viewModel = new NotificationViewModel(
                string.Format(Strings.NotificationSingleFieldChanged, _locationField.Caption), "notification_icon_hint", (ICommand) null);
            _windowManager.ShowNotification(viewModel);
        }
    }
}
