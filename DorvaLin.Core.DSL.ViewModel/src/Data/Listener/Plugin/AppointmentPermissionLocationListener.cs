/*
 * Keeps an appointment's location text in step with its direct permissions, merging room names
 * into the comma-separated location field when room permissions are added and taking them out when
 * they are removed. Each permission change is handed to the cross dispatcher, which runs
 * UpdateLocation. UpdateLocation loads and caches the accessible resources, then joins the changed
 * permission owners against the rooms by GGUID. After a real change to the field, the delayed
 * executor shows a notification that the field was filled in. OnDataObjectSet must run before any
 * change arrives, since it sets the object and the location field that the other methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Data.Handler.Permission;
using DorvaLin.Core.Framework.Data.Handler.Permission.Direct;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Notification;
using LorleRix.Backend.Server;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
  [CoreDataObjectListener("APPOINTMENT", EditingOnly = true)]
  public class AppointmentPermissionLocationListener : CoreDataObjectListenerBase
  {
    readonly ICrossDispatcher _crossDispatcher;
    readonly IPermissionOwnerRepository _permissionOwnerRepository;
    readonly IWindowManager _windowManager;
    readonly IDelayedExecutor _delayedExecutor;

    /// <summary>
    /// Kept so that the handler can be detached from this object when another object is set.
    /// </summary>
    ICoreDataObject _coreDataObject;
    ICoreField _locationField;
    /// <summary>
    /// The pending load is stored so that overlapping updates await one repository call, and the
    /// list keeps the finished result for every later update.
    /// </summary>
    Task<IEnumerable<ResourceObject>> _getAccessibleResourcesTask;
    IList<ResourceObject> _accessibleResources;

    static FieldName LocationFieldName => (FieldName)"GISDESCRIPTION";


    public AppointmentPermissionLocationListener(
      ICrossDispatcher crossDispatcher, IPermissionOwnerRepository permissionOwnerRepository, IWindowManager windowManager, IDelayedExecutorFactory delayedExecutorFactory)
    {
      _crossDispatcher = crossDispatcher;
      _permissionOwnerRepository = permissionOwnerRepository;
      _windowManager = windowManager;
      // Every location change calls ExecuteDelayed on this executor, which later runs
      // ShowLocationWasAutoFilledNotification.
      _delayedExecutor = delayedExecutorFactory.CreateDelayedExecutor(ShowLocationWasAutoFilledNotification, 300);
    }

    public override void OnDataObjectSet(ICoreDataObject coreDataObject)
    {
      // A previous data object is detached, so only the current object's permission changes edit
      // the location, and they edit that object's own location field.
      if (_coreDataObject != null)
        _coreDataObject.Permissions.Direct.Changed -= OnPermissionsChanged;
      _coreDataObject = coreDataObject;
      coreDataObject.Permissions.Direct.Changed += OnPermissionsChanged;

      _locationField = coreDataObject[LocationFieldName];
    }

    /// <summary>
    /// The handler does not wait for the update; the asynchronous work runs through the dispatcher.
    /// </summary>
    void OnPermissionsChanged(object sender, CoreDirectPermissionsChangedEventArgs eventArgs)
      => _crossDispatcher.ExecuteAndForget(() => UpdateLocation(eventArgs));

    /// <summary>
    /// Resources must be loaded before either branch, because both branches join against
    /// _accessibleResources; any other action leaves the location unchanged.
    /// </summary>
    async Task UpdateLocation(CoreDirectPermissionsChangedEventArgs eventArgs)
    {
      await LoadAccessibleResources();

      if (eventArgs.Action == CoreDirectPermissionsChangedEventAction.Added)
        AddRoomsToLocation(eventArgs.Entries);

      if (eventArgs.Action == CoreDirectPermissionsChangedEventAction.Removed)
        RemoveRoomsFromLocation(eventArgs.Entries);
    }

    void AddRoomsToLocation(IEnumerable<ICoreDirectPermissionEntry> added)
    {
      var roomNames = GetRoomNamesForPermissions(added);
      // Union keeps the existing parts in their order, appends new names and drops duplicates; for
      // example, "Room A, Room B" plus Room B and Room C gives "Room A, Room B, Room C".
      var allRoomNames = GetCurrentLocationParts().Union(roomNames);

      var currentLocation = string.Join(", ", allRoomNames);

      // When the text is unchanged, for example after adding a room that is already listed,
      // nothing is written and no notification is shown.
      if (currentLocation == _locationField.DisplayValue)
        return;

      _locationField.SetValue(currentLocation);
      _delayedExecutor.ExecuteDelayed();
    }

    void RemoveRoomsFromLocation(IEnumerable<ICoreDirectPermissionEntry> removed)
    {
      var roomNames = GetRoomNamesForPermissions(removed);
      // Except removes every matching name and also collapses repeated parts; parts that match no
      // removed room stay, so "Room A, Room B" minus Room A gives "Room B".
      var allRoomNames = GetCurrentLocationParts().Except(roomNames);

      var currentLocation = string.Join(", ", allRoomNames);

      if (currentLocation == _locationField.DisplayValue)
        return;

      _locationField.SetValue(currentLocation);
      _delayedExecutor.ExecuteDelayed();
    }

    /// <summary>
    /// Only rooms among the accessible resources count, so a permission whose owner is not such a
    /// room adds no name.
    /// </summary>
    IEnumerable<string> GetRoomNamesForPermissions(IEnumerable<ICoreDirectPermissionEntry> permissionEntries)
      => _accessibleResources.Where(resource => resource.IsRoom).Join(
        permissionEntries,
        resource => resource.GGUID,
        permissionEntry => permissionEntry.Owner.Gguid,
        (resource, permission) => resource.DisplayName);

    /// <summary>
    /// Splits on commas, skips empty pieces and trims spaces, so "Room A,,Room B " yields "Room A"
    /// and "Room B".
    /// </summary>
    IEnumerable<string> GetCurrentLocationParts()
      => _locationField.DisplayValue.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).Select(location => location.Trim());

    /// <summary>
    /// Returns at once when the list is cached; otherwise it starts the repository call only if
    /// none is pending.
    /// </summary>
    async Task LoadAccessibleResources()
    {
      if (_accessibleResources != null)
        return;

      if (_getAccessibleResourcesTask == null)
        _getAccessibleResourcesTask = _permissionOwnerRepository.GetAccessibleResources(ObjectTypeNames.Appointment);

      var accessibleResources = await _getAccessibleResourcesTask;

      _accessibleResources = accessibleResources.ToList();
    }

    /// <summary>
    /// The token is not used; the notification names the location field by its caption, and a
    /// completed task is returned.
    /// </summary>
    Task ShowLocationWasAutoFilledNotification(CancellationToken arg)
    {
      var notification = new NotificationViewModel(
        string.Format(Strings.NotificationSingleFieldChanged, _locationField.Caption), "notification_icon_hint");

      _windowManager.ShowNotification(notification);

      return Task.FromResult(1);
    }
  }
}
