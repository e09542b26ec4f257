/*
 * Picks the external (sync-record) permission behaviour for an appointment data object and shows
 * its participants as entries built from the wrapped object's SyncPermission. Create uses
 * ResolveKind to choose a nested subclass, or a shared handler that does nothing. Entries are
 * cached and rebuilt after each change, whether the change comes through Set/Remove or from the
 * wrapped object raising SyncPermissionChanged. Each edit copies the owner list, runs a change
 * function on the copy, writes a new SyncPermission back with the listener suppressed, and
 * recomputes a dirty flag against the snapshot taken at construction. OnAfterSaveAsync clears that
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util.Event;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.Framework.Data.Handler.Permission.External {
	internal abstract class CoreExternalPermissionHandler : ICoreExternalPermissionHandler {
		/// <summary>
		/// Holds no state, so one instance serves every object whose kind resolves to None.
		/// </summary>
		private static readonly ICoreExternalPermissionHandler NoneHandler = new CoreExternalPermissionNoneHandler();
		private readonly ISession _session;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly CoreExternalPermissionKind _kind;
		/// <summary>
		/// ExecuteSuppressed lets this handler's own writes to SyncPermission go through without
		/// re-entering OnWrappedSyncPermissionsChanged.
		/// </summary>
		private readonly SuppressableEventListener<IDataObject, object?, DataObjectParameterChangedEventArgs> _syncPermissionChangeListener;
		/// <summary>
		/// SyncPermission as it was at construction. It is the baseline for the dirty check and for
		/// the Exchange handler's choice between uninviting and deleting.
		/// </summary>
		private readonly SyncPermission? _originalSyncPermissions;
		/// <summary>
		/// Set after each change and cleared after save. It feeds RequiresSavingAsSyncRecord.
		/// </summary>
		private bool _syncRecordPermissionsDirty;
		/// <summary>
		/// When false, the next read of Entries rebuilds the list from the wrapped object.
		/// </summary>
		private bool _entriesValid;
		public static ICoreExternalPermissionHandler Create(ISession session, ICorePermissionOwnerRepository corePermissionOwnerRepository, IServerFeatureSet serverFeatureSet, ICoreDataObject coreDataObject) {
			var externalPermissionKind = ResolveKind(coreDataObject, serverFeatureSet);
			return externalPermissionKind switch {
				CoreExternalPermissionKind.InvitationManagement => new CoreExternalPermissionInvitationManagementHandler(session, serverFeatureSet, coreDataObject),
				CoreExternalPermissionKind.ExchangeSync => new CoreExternalPermissionExchangeSyncHandler(session, corePermissionOwnerRepository, serverFeatureSet, coreDataObject),
				CoreExternalPermissionKind.Teams => new CoreExternalPermissionTeamsHandler(session, serverFeatureSet, coreDataObject),
				_ => NoneHandler
			};
		}
		private static CoreExternalPermissionKind ResolveKind(ICoreDataObject coreDataObject, IServerFeatureSet serverFeatureSet) {
			// Only appointments get an external handler, and only when the server loads
			// sync-record permissions with data objects.
			if (coreDataObject.ObjectType.Name != ObjectTypeNames.Appointment || !serverFeatureSet.LoadSyncRecordPermissionsWithDataObjects.IsAvailable)
				return CoreExternalPermissionKind.None;
			var externalPermissionKind = ResolveKind(coreDataObject.ObjectTypeDefinition);
			// A new object has no stored sync state yet, so the object type definition alone
			// decides.
			if (coreDataObject.IsNew)
				return externalPermissionKind;
			// An ExchangeSync kind from the definition is kept whatever the stored state says.
			if (externalPermissionKind == CoreExternalPermissionKind.ExchangeSync)
				return externalPermissionKind;
			// For a saved object, the stored SyncState can override the definition. Null, 0 or -1
			// keep the definition kind, any positive value gives ExchangeSync, -30 or -31 give
			// Teams, and any other negative value, such as -5, gives InvitationManagement.
			return (coreDataObject[FieldNames.Appointment.SyncState].GetValue<int?>()) switch {
				null or (<= 0 and >= -1) => externalPermissionKind,
				> 0 => CoreExternalPermissionKind.ExchangeSync,
				-30 or -31 => CoreExternalPermissionKind.Teams,
				_ => CoreExternalPermissionKind.InvitationManagement,
			};
		}
		private static CoreExternalPermissionKind ResolveKind(IObjectTypeDefinition objectTypeDefinition) {
			var syncInfo = objectTypeDefinition.SyncInfo;
			// With no SyncInfo, or SyncInfo that cannot handle participants, there are no external
			// permissions.
			if ((syncInfo is null) || (!syncInfo.CanHandleParticipants))
				return CoreExternalPermissionKind.None;
			return (syncInfo.IsSyncActive || syncInfo.IsUseOfSyncRecordServiceRequired) ? CoreExternalPermissionKind.ExchangeSync : CoreExternalPermissionKind.InvitationManagement;
		}
		protected ICoreDataObject CoreDataObject { get; }
		public bool Available => (_kind != CoreExternalPermissionKind.None);
		public virtual bool ReplacesDirectPermissions => false;
		/// <summary>
		/// Example: an ExchangeSync handler always returns true because ReplacesDirectPermissions
		/// is true. An InvitationManagement handler that is not dirty returns true once it has one
		/// entry.
		/// </summary>
		public bool RequiresSavingAsSyncRecord => (_syncRecordPermissionsDirty || ReplacesDirectPermissions || ContainsEntriesRequiringSavingAsSyncRecord);
		/// <summary>
		/// By default any entry at all forces a sync-record save. The Teams handler narrows this to
		/// non-internal entries.
		/// </summary>
		protected virtual bool ContainsEntriesRequiringSavingAsSyncRecord => Entries.Any();
		protected virtual bool SupportsAddressOwnerType => false;
		public virtual CoreDataObjectWritabilityOverride DataObjectWritabilityOverride => CoreDataObjectWritabilityOverride.None;
		CoreExternalPermissionKind ICoreExternalPermissionHandler.Kind => _kind;
		public virtual bool Editable => GetEditable();
		public virtual ICorePermissionOwnerCollection AvailableInternalOwners => CorePermissionOwnerCollection.Empty;
		protected CoreExternalPermissionHandler(ISession session, IServerFeatureSet serverFeatureSet, ICoreDataObject coreDataObject, CoreExternalPermissionKind kind) {
			CoreDataObject = coreDataObject;
			_session = session;
			_serverFeatureSet = serverFeatureSet;
			_kind = kind;
			// Without a wrapped object there is no snapshot and no listener.
			if (CoreDataObject.WrappedDataObject is not null) {
				_originalSyncPermissions = CoreDataObject.WrappedDataObject.SyncPermission;
				_syncPermissionChangeListener = new SuppressableEventListener<IDataObject, object?, DataObjectParameterChangedEventArgs>(CoreDataObject.WrappedDataObject, nameof(IDataObject.SyncPermissionChanged), OnWrappedSyncPermissionsChanged);
			}
		}
		private bool GetEditable() {
			// The object must be editable and currently being edited.
			if (!(CoreDataObject.Editable && CoreDataObject.IsEditingObject))
				return false;
			// Writing permissions needs a saving data object and server support for saving
			// sync-record permissions together with data objects.
			if (CoreDataObject.WrappedDataObject is not ISavingDataObject savingDataObject || !_serverFeatureSet.SaveSyncRecordPermissionsWithDataObjects.IsAvailable)
				return false;
			var syncPermissions = savingDataObject.SyncPermission;
			// No sync permission yet means nothing restricts participant editing.
			if (syncPermissions is null)
				return true;
			return ((syncPermissions.AccessRight >= PermissionRight.Edit) && (syncPermissions.IsParticipantEditingAllowed));
		}
		/// <summary>
		/// Null when no entry has Organizer status. If several do, the first one in list order
		/// wins.
		/// </summary>
		public ICoreExternalPermissionEntry? Organizer => Entries.FirstOrDefault(entry => entry.InvitationStatus == CorePermissionInvitationStatus.Organizer);
		public bool CurrentUserIsOrganizer {
			get {
				var organizerEntry = Organizer;
				// True only for an internal owner whose guid equals the session owner's guid.
				return (organizerEntry is not null && organizerEntry.IsInternalOwner && organizerEntry.OwnerGuid == _session.Owner.Guid);
			}
		}
		private readonly List<ICoreExternalPermissionEntry> _entries = new List<ICoreExternalPermissionEntry>();
		public IReadOnlyList<ICoreExternalPermissionEntry> Entries => GetEntries();
		private IReadOnlyList<ICoreExternalPermissionEntry> GetEntries() {
			if (_entriesValid)
				return _entries;
			_entries.Clear();
			// A missing SyncPermission yields an empty list.
			foreach (var externalOwner in CoreDataObject.WrappedDataObject.SyncPermission?.ExternalOwners ?? Enumerable.Empty<SyncPermissionOwner>())
				_entries.Add(CreateEntry(externalOwner));
			_entriesValid = true;
			return _entries;
		}
		private CoreExternalPermissionEntry CreateEntry(SyncPermissionOwner backendExternalOwner) {
			CoreExternalPermissionOwnerType? ownerType = null;
			// A backend User whose guid matches an internal owner of type Resource is shown as a
			// Resource. The base AvailableInternalOwners is empty, so only the Exchange handler
			// can trigger this.
			if (backendExternalOwner.Type == SyncPermissionOwnerType.User
				&& backendExternalOwner.Guid != (GUID)null
				&& AvailableInternalOwners.TryGetByGuid(backendExternalOwner.Guid, out var ownerEntry)
				&& (ownerEntry.Type == CorePermissionOwnerType.Resource))
				ownerType = CoreExternalPermissionOwnerType.Resource;
			// A null ownerType leaves the choice of owner type to CoreExternalPermissionEntry.
			return new CoreExternalPermissionEntry(backendExternalOwner, ownerType);
		}
		public bool Set(ICorePermissionOwner permissionOwner, CorePermissionInvitationStatus invitationStatus) {
			// Only users and resources map to a backend owner type. Any other owner type makes Set
			// return false without changing anything.
			SyncPermissionOwnerType? backendOwnerType = permissionOwner.Type switch {
				CorePermissionOwnerType.User => SyncPermissionOwnerType.User,
				CorePermissionOwnerType.Resource => SyncPermissionOwnerType.Resource,
				_ => null
			};
			if (!backendOwnerType.HasValue)
				return false;
			return Set(permissionOwner.DisplayName, permissionOwner.EmailAddress, backendOwnerType.Value, permissionOwner.Gguid, invitationStatus);
		}
		public bool Set(string displayName, string emailAddress, CorePermissionInvitationStatus invitationStatus, GUID? addressGuid = null) {
			// Owners are matched by email address, so an empty address is rejected.
			if (string.IsNullOrEmpty(emailAddress))
				return false;
			SyncPermissionOwnerType backendOwnerType;
			GUID? backendOwnerGuid;
			// An Address owner is used only when the subclass supports it and a guid is given.
			// Otherwise the owner is stored as a plain email address with no guid.
			if (SupportsAddressOwnerType && addressGuid != (GUID)null) {
				backendOwnerType = SyncPermissionOwnerType.Address;
				backendOwnerGuid = addressGuid;
			}
			else {
				backendOwnerType = SyncPermissionOwnerType.EmailAddress;
				backendOwnerGuid = null;
			}
			return Set(displayName, emailAddress, backendOwnerType, backendOwnerGuid, invitationStatus);
		}
		private bool Set(string displayName, string emailAddress, SyncPermissionOwnerType ownerType, GUID? permissionOwnerGuid, CorePermissionInvitationStatus invitationStatus) {
			return UpdateBackendSyncPermission(createIfNotSet: true, backendOwnerList => {
				if (invitationStatus == CorePermissionInvitationStatus.Organizer) {
					// A second organizer cannot be added.
					if (backendOwnerList.Any(backendOwner => (backendOwner.InvitationStatus == InvitationStatus.Organizer))) {
						// Setting a new organizer is not possible as we already have an organizer.
						return false;
					}
				}
				// Matching ignores case. If several backend owners share the email, all are
				// removed below and replaced by a single new owner.
				var foundBackendOwners = backendOwnerList.Where(backendOwner => BackendOwnerMatches(backendOwner, emailAddress)).ToArray();
				var newBackendInvitationStatus = invitationStatus.ToBackendInvitationStatus();
				var newBackendUserInvitationStatus = invitationStatus.ToBackendUserInvitationStatus();
				// Changing the data is not possible if the owner already has the new invitation status or is the organizer.
				if (foundBackendOwners.Any(backendOwner => ((backendOwner.InvitationStatus == newBackendInvitationStatus) || (backendOwner.InvitationStatus == newBackendUserInvitationStatus) || (backendOwner.InvitationStatus == InvitationStatus.Organizer))))
					return false;
				// The IsRequired value of the first match is kept. A newly added owner is required
				// unless it is the organizer, so adding an organizer gives false.
				var isRequired = foundBackendOwners.FirstOrDefault()?.IsRequired ?? (invitationStatus != CorePermissionInvitationStatus.Organizer);
				foreach (var foundBackendOwner in foundBackendOwners) {
					backendOwnerList.Remove(foundBackendOwner);
				}
				string? newDisplayName = displayName;
				// An empty display name falls back to the email address.
				if (string.IsNullOrEmpty(displayName))
					newDisplayName = emailAddress;
				backendOwnerList.Add(new SyncPermissionOwner(permissionOwnerGuid, ownerType, newDisplayName, emailAddress, newBackendInvitationStatus, isRequired));
				return true;
			});
		}
		public virtual bool CanRemove(ICoreExternalPermissionEntry? entry) {
			if (entry is null)
				return false;
			if (!Editable)
				return false;
			// On a saved object the organizer cannot be removed. On a new object it can.
			if (!CoreDataObject.IsNew && entry.InvitationStatus == CorePermissionInvitationStatus.Organizer)
				return false;
			return true;
		}
		public virtual bool Remove(ICoreExternalPermissionEntry? entry) {
			if (!CanRemove(entry))
				return false;
			// Removes every owner whose email matches, ignoring case. It returns true only if at
			// least one was removed, so an absent entry leaves the permission untouched.
			return UpdateBackendSyncPermission(createIfNotSet: false, backendOwnerList => backendOwnerList.RemoveAll(backendOwner => BackendOwnerMatches(backendOwner, entry!.EmailAddress)) > 0);
		}
		private bool UpdateBackendSyncPermission(bool createIfNotSet, Func<List<SyncPermissionOwner>, bool> changeFunc) {
			if (!Editable)
				return false;
			// Sync permission may be null. Callers pass createIfNotSet = true to create it from
			// scratch.
			var syncPermission = CoreDataObject.WrappedDataObject.SyncPermission;
			if ((syncPermission is null) && !createIfNotSet)
				return false;
			// The change function works on a copy, so a false result leaves the wrapped object
			// unchanged.
			var backendOwnerList = new List<SyncPermissionOwner>(syncPermission?.ExternalOwners ?? Enumerable.Empty<SyncPermissionOwner>());
			if (!changeFunc(backendOwnerList))
				return false;
			// When no permission existed yet, it is created with full sync rights, editing
			// allowed, and organizer status derived from whether the session owner was just added
			// as Organizer.
			var newSyncPermission = new SyncPermission(
				syncPermission?.AccessRight ?? PermissionRight.FullAccess,
				backendOwnerList,
				syncPermission?.ICalUid,
				syncPermission?.IsOrganizer ?? backendOwnerList.Any(owner => ((owner.Guid == _session.Owner.Guid) && (owner.InvitationStatus == InvitationStatus.Organizer))),
				syncPermission?.IsParticipantEditingAllowed ?? true
			);
			// The listener is suppressed because the dirty flag and the change notification are
			// handled right below.
			_syncPermissionChangeListener.ExecuteSuppressed(() => {
				CoreDataObject.WrappedDataObject.SyncPermission = newSyncPermission;
			});
			// Has to run after the write, since it compares the current SyncPermission with the
			// snapshot.
			_syncRecordPermissionsDirty = CalculateSyncRecordPermissionsDirty();
			NotifyEntriesChanged();
			return true;
		}
		private bool BackendOwnerMatches(SyncPermissionOwner backendOwner, string emailAddress) {
			return string.Equals(backendOwner.EmailAddress, emailAddress, StringComparison.OrdinalIgnoreCase);
		}
		public event EventHandler? Changed;
		/// <summary>
		/// Writes to SyncPermission made from outside this handler land here, so the dirty flag and
		/// the entry cache stay in step.
		/// </summary>
		private void OnWrappedSyncPermissionsChanged(object? sender, DataObjectParameterChangedEventArgs eventArgs) {
			_syncRecordPermissionsDirty = CalculateSyncRecordPermissionsDirty();
			NotifyEntriesChanged();
		}
		private void NotifyEntriesChanged() {
			// The cache is invalidated before Changed is raised, so handlers that read Entries see
			// the rebuilt list.
			_entriesValid = false;
			Changed?.Invoke(this, EventArgs.Empty);
		}
		async Task ICoreExternalPermissionHandler.OnBeforeSaveAsync() {
			// Forwards to the protected virtual method, which subclasses override.
			await OnBeforeSaveAsync();
		}
		protected virtual Task OnBeforeSaveAsync() {
			return Task.CompletedTask;
		}
		Task ICoreExternalPermissionHandler.OnAfterSaveAsync() {
			// The snapshot is not renewed, so later changes are still compared against the
			// permissions seen at construction.
			_syncRecordPermissionsDirty = false;
			return Task.CompletedTask;
		}
		private bool CalculateSyncRecordPermissionsDirty() {
			static bool IsEmpty(SyncPermission? syncPermission) {
				return (syncPermission is null || !syncPermission.ExternalOwners.Any());
			}
			// Equal by == to the snapshot means nothing to save.
			if (_originalSyncPermissions == CoreDataObject.WrappedDataObject.SyncPermission)
				return false;
			// A change between two empty states does not count. Example: a null snapshot and a new
			// permission with zero owners is not dirty, while the same permission with one owner
			// is.
			return !(IsEmpty(_originalSyncPermissions) && IsEmpty(CoreDataObject.WrappedDataObject.SyncPermission));
		}
		private class CoreExternalPermissionInvitationManagementHandler : CoreExternalPermissionHandler {
			public CoreExternalPermissionInvitationManagementHandler(ISession session, IServerFeatureSet serverFeatureSet, ICoreDataObject coreDataObject) : base(session, serverFeatureSet, coreDataObject, CoreExternalPermissionKind.InvitationManagement) { }
		}
		private class CoreExternalPermissionExchangeSyncHandler : CoreExternalPermissionHandler {
			private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;
			/// <summary>
			/// Filled on first use and not refreshed for the lifetime of the handler.
			/// </summary>
			private ICorePermissionOwnerCollection? _internalOwnerCache;
			protected override bool SupportsAddressOwnerType => true;
			public override bool ReplacesDirectPermissions => true;
			public override CoreDataObjectWritabilityOverride DataObjectWritabilityOverride => GetDataObjectWritabilityOverride();
			/// <summary>
			/// Replaces the base check: only a new object or the organizer may edit participants.
			/// </summary>
			public override bool Editable => (CoreDataObject.IsNew || CurrentUserIsOrganizer);
			public override ICorePermissionOwnerCollection AvailableInternalOwners => GetAvailableInternalOwners();
			public CoreExternalPermissionExchangeSyncHandler(ISession session, ICorePermissionOwnerRepository corePermissionOwnerRepository, IServerFeatureSet serverFeatureSet, ICoreDataObject coreDataObject) : base(session, serverFeatureSet, coreDataObject, CoreExternalPermissionKind.ExchangeSync) {
				_corePermissionOwnerRepository = corePermissionOwnerRepository;
			}
			private CoreDataObjectWritabilityOverride GetDataObjectWritabilityOverride() {
				if (CoreDataObject.IsNew)
					return CoreDataObjectWritabilityOverride.None;
				// An appointment with a recurrence period guid is locked for editing and deletion.
				if (CoreDataObject[FieldNames.Recurrence.PeriodGuid].GetValue<GUID>() != (GUID)null)
					return CoreDataObjectWritabilityOverride.DisableEditingAndDeletion;
				var syncPermissions = CoreDataObject.WrappedDataObject.SyncPermission;
				if (syncPermissions is null)
					return CoreDataObjectWritabilityOverride.None;
				// Needs Edit rights or higher and a direct permission entry for the session owner.
				// If either is missing, editing and deletion are disabled.
				if (!((syncPermissions.AccessRight >= PermissionRight.Edit && CoreDataObject.Permissions.Direct.Entries.Any(entry => entry.Owner.Gguid == _session.Owner.Guid))))
					return CoreDataObjectWritabilityOverride.DisableEditingAndDeletion;
				// The organizer may also delete. Other participants who pass the check above may
				// only edit.
				return CurrentUserIsOrganizer ? CoreDataObjectWritabilityOverride.IgnoreBackendWritableAndAllowEditingAndDeletion : CoreDataObjectWritabilityOverride.IgnoreBackendWritableAndAllowEditing;
			}
			private ICorePermissionOwnerCollection GetAvailableInternalOwners() {
				if (_internalOwnerCache is null) {
					// Only users and resources that have an email address are included, since
					// entries are matched by email.
					var owners = _corePermissionOwnerRepository
						.GetAll(CorePermissionOwnerType.User, CorePermissionOwnerType.Resource)
						.Where(owner => !string.IsNullOrEmpty(owner.EmailAddress))
						.ToList();
					_internalOwnerCache = new CorePermissionOwnerCollection(owners);
				}
				return _internalOwnerCache;
			}
			public override bool CanRemove(ICoreExternalPermissionEntry? entry) {
				if (!base.CanRemove(entry))
					return false;
				// Entries that would have to be uninvited are blocked when the server cannot
				// uninvite internal Exchange sync owners.
				if (ShouldRemoveEntryByUninviting(entry) && (!_serverFeatureSet.SupportsUninvitingInternalExchangeSyncOwners.IsAvailable))
					return false;
				return true;
			}
			public override bool Remove(ICoreExternalPermissionEntry? entry) {
				if (!CanRemove(entry))
					return false;
				// An entry that has a backend entry is uninvited rather than deleted. It is set to
				// Uninvited status with its display name, type and guid kept. An entry without a
				// backend entry is removed through the base method.
				if (ShouldRemoveEntryByUninviting(entry) && (entry!.BackendEntry is not null)) {
					if (!_serverFeatureSet.SupportsUninvitingInternalExchangeSyncOwners.IsAvailable)
						return false;
					// Uninvite the entry instead of removing it.
					var backendEntry = entry.BackendEntry;
					return Set(backendEntry!.DisplayName, backendEntry.EmailAddress, backendEntry.Type, backendEntry.Guid, CorePermissionInvitationStatus.Uninvited);
				}
				else
					return base.Remove(entry);
			}
			private bool ShouldRemoveEntryByUninviting(ICoreExternalPermissionEntry? entry) {
				// Decided from the snapshot, not the current list. An internal owner with a guid
				// who had originally accepted, answered tentative or not responded is uninvited.
				// Anyone else is deleted outright.
				if ((entry?.IsInternalOwner == true) && (entry.OwnerGuid != (GUID)null) && (_originalSyncPermissions is not null)) {
					var entryOwner = _originalSyncPermissions.ExternalOwners.FirstOrDefault(owner => (owner.Guid == entry.OwnerGuid));
					return entryOwner?.InvitationStatus switch {
						InvitationStatus.Accept or InvitationStatus.NoResponseReceived or InvitationStatus.Tentative => true,
						_ => false,
					};
				}
				return false;
			}
			protected override async Task OnBeforeSaveAsync() {
				var startDateTime = CoreDataObject[FieldNames.Appointment.Start].GetValue<DateTime?>();
				var endDateTime = CoreDataObject[FieldNames.Appointment.End].GetValue<DateTime?>();
				// When both start and end lie before the current local time, SkipNotification is
				// set to 1.
				if (startDateTime is not null && endDateTime is not null
					&& (startDateTime < DateTime.Now) && (endDateTime < DateTime.Now))
					CoreDataObject[FieldNames.Appointment.SkipNotification].SetValue(1);
				if (CoreDataObject.WrappedDataObject is ISavingDataObject savingDataObject)
					savingDataObject.ContainsExchangeSyncPermissions = true;
				await base.OnBeforeSaveAsync();
			}
		}
		private class CoreExternalPermissionTeamsHandler : CoreExternalPermissionHandler {
			/// <summary>
			/// For Teams, only non-internal participants force a save as a sync record.
			/// </summary>
			protected override bool ContainsEntriesRequiringSavingAsSyncRecord => Entries.Any(entry => !entry.IsInternalOwner);
			public CoreExternalPermissionTeamsHandler(ISession session, IServerFeatureSet serverFeatureSet, ICoreDataObject coreDataObject) : base(session, serverFeatureSet, coreDataObject, CoreExternalPermissionKind.Teams) { }
		}
		/// <summary>
		/// Returned by Create when no external permission kind applies. Every query reports false
		/// or empty, and every change is refused.
		/// </summary>
		private class CoreExternalPermissionNoneHandler : ICoreExternalPermissionHandler {
			public bool Available => false;
			public bool ReplacesDirectPermissions => false;
			public bool RequiresSavingAsSyncRecord => false;
			public CoreDataObjectWritabilityOverride DataObjectWritabilityOverride => CoreDataObjectWritabilityOverride.None;
			CoreExternalPermissionKind ICoreExternalPermissionHandler.Kind => CoreExternalPermissionKind.None;
			public bool Editable => false;
			public ICoreExternalPermissionEntry? Organizer => null;
			public ICorePermissionOwnerCollection AvailableInternalOwners => CorePermissionOwnerCollection.Empty;
			/// <summary>
			/// Nothing ever changes here, so subscriptions are dropped and the event never fires.
			/// </summary>
			public event EventHandler? Changed {
				add { }
				remove { }
			}
			Task ICoreExternalPermissionHandler.OnBeforeSaveAsync() {
				return Task.CompletedTask;
			}
			Task ICoreExternalPermissionHandler.OnAfterSaveAsync() {
				return Task.CompletedTask;
			}
			public bool Set(string displayName, string emailAddress, CorePermissionInvitationStatus invitationStatus, GUID? addressGuid = null) {
				return false;
			}
			public bool Set(ICorePermissionOwner permissionOwner, CorePermissionInvitationStatus invitationStatus) {
				return false;
			}
			public bool CanRemove(ICoreExternalPermissionEntry? entry) {
				return false;
			}
			public bool Remove(ICoreExternalPermissionEntry? entry) {
				return false;
			}
			public IReadOnlyList<ICoreExternalPermissionEntry> Entries { get; } = Array.Empty<ICoreExternalPermissionEntry>();
		}
	}
}
