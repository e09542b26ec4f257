/*
 * Presents the direct permissions of one data object as a list of entries (owner, level, role),
 * kept in step with the wrapped object's backend permission collection. The list is built lazily
 * from the backend on first use. Edits go through Set, Remove, Replace, Clear, Invite and
 * RespondToInvitation, then into the Internal helpers. Each helper updates the list, writes the
 * same change back to the backend and raises Changed and CollectionChanged. BatchChange holds
 * those events back and reports only the net difference once the outermost batch ends. The class
 * also implements IPermissionCollection, so callers can use it as a backend collection view of the
 * same entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelreRa.Extensions;
using VelreRa.Util.Event;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Permission.Role;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Permission.Direct
{
	using Permission = LorleRix.DomainEntity.Permission;

	/// <summary>
	/// Implements two views of one state: EntryList is the single store, and the explicit
	/// IPermissionCollection members map backend Permission objects to and from its entries.
	/// </summary>
	internal class CoreDirectPermissionHandler : ICoreDirectPermissionHandler, IPermissionCollection
	{
		private readonly ICorePermissionLevelRepository _corePermissionLevelRepository;
		private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;
		private readonly ICorePermissionRoleRepository _corePermissionRoleRepository;
		private readonly ISession _session;
		private readonly ICoreDataObject _coreDataObject;
		private readonly IPermissionCollection _wrappedPermissions;
		/// <summary>
		/// When true, the handler is read-only and all invitation features are switched off,
		/// whatever the object's edit state.
		/// </summary>
		private readonly bool _isExchangeSyncRecord;
		private readonly IReadOnlyCollection<ICoreDirectPermissionLevel> _levels;
		/// <summary>
		/// Exists only when the data object wraps a backend permission collection; if it is null,
		/// every write-back to the backend is skipped.
		/// </summary>
		private readonly SuppressableEventListener<IPermissionCollection, object, EventArgs> _permissionsChangeListener;

		/// <summary>
		/// Cache for owners of every type, used to resolve owners of permissions already stored. It
		/// is filled on first use and not refreshed afterwards.
		/// </summary>
		private ICorePermissionOwnerCollection _allOwners;
		private ICorePermissionOwnerCollection _availableOwners;
		/// <summary>
		/// Deferred so that the backend is not read until entries are first needed; CreateEntryList
		/// runs once.
		/// </summary>
		private readonly Lazy<List<ICoreDirectPermissionEntry>> _entryListLazy;

		private readonly object _batchLock = new object();
		private int _batchCount = 0;
		/// <summary>
		/// Snapshot of EntryList taken when the outermost BatchChange starts, compared with the
		/// final list when it ends.
		/// </summary>
		private List<ICoreDirectPermissionEntry> _oldEntriesInBatch;

		public CoreDirectPermissionHandler(
			ICorePermissionLevelRepository corePermissionLevelRepository,
			ICorePermissionOwnerRepository corePermissionOwnerRepository,
			ICorePermissionRoleRepository corePermissionRoleRepository,
			ISession session,
			ICoreDataObject coreDataObject,
			bool isExchangeSyncRecord)
		{
			_corePermissionLevelRepository = corePermissionLevelRepository;
			_corePermissionOwnerRepository = corePermissionOwnerRepository;
			_corePermissionRoleRepository = corePermissionRoleRepository;
			_session = session;
			_coreDataObject = coreDataObject;
			_isExchangeSyncRecord = isExchangeSyncRecord;

			// Fixed at construction, so later changes to the object's edit state do not affect
			// this handler.
			Editable = _coreDataObject.IsEditingObject && !isExchangeSyncRecord;

			_levels = _corePermissionLevelRepository.GetDirectPermissionLevels(_coreDataObject.ObjectType);

			_entryListLazy = new Lazy<List<ICoreDirectPermissionEntry>>(CreateEntryList);

			// The null-conditional leaves _wrappedPermissions null when there is no wrapped
			// object, and then no listener is created below.
			_wrappedPermissions = _coreDataObject.WrappedDataObject?.Permissions;

			if (_wrappedPermissions != null)
			{
				_permissionsChangeListener = new SuppressableEventListener<IPermissionCollection, object, EventArgs>(
					_wrappedPermissions, nameof(IPermissionCollection.CollectionChanged), OnWrappedPermissionsChanged);
			}
		}

		public ICorePermissionOwnerCollection AvailablePermissionOwners => GetAvailableOwners();

		private ICorePermissionOwnerCollection GetAllOwners()
		{
			if (_allOwners == null)
			{
				_allOwners = _corePermissionOwnerRepository.GetAll(
					CorePermissionOwnerType.User, CorePermissionOwnerType.Group, CorePermissionOwnerType.Resource);
			}

			return _allOwners;
		}

		/// <summary>
		/// Owners the repository reports as accessible for this object type. New entries must use
		/// one of these, while existing entries only need an owner from GetAllOwners.
		/// </summary>
		private ICorePermissionOwnerCollection GetAvailableOwners()
		{
			if (_availableOwners == null)
			{
				_availableOwners = _corePermissionOwnerRepository.GetAccessible(
					_coreDataObject.ObjectType, CorePermissionOwnerType.User, CorePermissionOwnerType.Group, CorePermissionOwnerType.Resource);
			}

			return _availableOwners;
		}

		public IEnumerable<ICoreDirectPermissionLevel> AvailableLevels => GetAvailableLevels();

		/// <summary>
		/// Hidden levels are offered only if an entry already uses them. With levels A (visible), B
		/// (hidden) and C (hidden) and one entry at C, the result is A and C.
		/// </summary>
		private IEnumerable<ICoreDirectPermissionLevel> GetAvailableLevels()
		{
			var currentEntryLevels = new HashSet<ICoreDirectPermissionLevel>(Entries.Select(entry => entry.Level));

			return _levels.Where(level => !level.Hidden || currentEntryLevels.Contains(level));
		}

		public bool TryGetLevel(CoreDirectPermissionLevelType levelType, out ICoreDirectPermissionLevel level)
		{
			ICoreDirectPermissionLevel internalLevel;

			if (TryGetInternalLevel(levelType, out internalLevel))
			{
				level = internalLevel;

				return true;
			}

			level = null;

			return false;
		}

		/// <summary>
		/// Matches a backend right to a configured level. With allowUnknownLevels set and no match,
		/// the repository makes a placeholder level, so stored permissions with unrecognised rights
		/// still become entries.
		/// </summary>
		private bool TryGetLevel(PermissionRight backendLevel, bool allowUnknownLevels, out ICoreDirectPermissionLevel level)
		{
			level = _levels.FirstOrDefault(availableLevel => availableLevel.BackendLevel == backendLevel);

			if (level == null && allowUnknownLevels)
			{
				level = _corePermissionLevelRepository.CreateUnknownDirectPermissionLevel(backendLevel);
			}

			return level != null;
		}

		/// <summary>
		/// Looks up by level type rather than by instance, so a level object from elsewhere is
		/// mapped to this handler's own configured instance.
		/// </summary>
		private bool TryGetInternalLevel(CoreDirectPermissionLevelType levelType, out ICoreDirectPermissionLevel level)
		{
			level = _levels.FirstOrDefault(availableLevel => availableLevel.Type == levelType);

			return level != null;
		}

		/// <summary>
		/// Reports success whatever GetRole returns.
		/// </summary>
		public bool TryGetRole(PermissionRole backendRole, out ICorePermissionRole role)
		{
			role = _corePermissionRoleRepository.GetRole(backendRole);

			return true;
		}

		private List<ICoreDirectPermissionEntry> EntryList => _entryListLazy.Value;

		public IReadOnlyCollection<ICoreDirectPermissionEntry> Entries => EntryList;

		/// <summary>
		/// Matches the entry owner's Gguid against the session owner's Guid. Only the first match
		/// is used.
		/// </summary>
		private ICoreDirectPermissionEntry CurrentUserEntry => Entries.FirstOrDefault(entry => entry.Owner.Gguid == _session.Owner.Guid);

		private List<ICoreDirectPermissionEntry> CreateEntryList()
		{
			var entryList = new List<ICoreDirectPermissionEntry>();

			PopulateEntryList(entryList);

			return entryList;
		}

		/// <summary>
		/// An entry is dropped only when its owner is not among all owners; unknown rights are kept
		/// through TryGetLevel.
		/// </summary>
		private void PopulateEntryList(List<ICoreDirectPermissionEntry> entryList)
		{
			entryList.Clear();

			if (_wrappedPermissions == null)
			{
				return;
			}

			foreach (var permission in _wrappedPermissions)
			{
				ICoreDirectPermissionEntry newEntry;

				if (TryCreateExistingEntry(permission, out newEntry))
				{
					entryList.Add(newEntry);
				}
			}
		}

		/// <summary>
		/// Same mapping as ConstructEntryFromBackendEntry, but in Try form, used when the list is
		/// first built.
		/// </summary>
		private bool TryCreateExistingEntry(Permission permission, out ICoreDirectPermissionEntry entry)
		{
			entry = null;

			ICorePermissionOwner permissionOwner;
			ICoreDirectPermissionLevel level;

			if (!GetAllOwners().TryGetByGuid(permission.RightOwnerGguid, out permissionOwner) ||
			    !TryGetLevel((PermissionRight)permission.AccessRight, true, out level))
			{
				return false;
			}

			var role = _corePermissionRoleRepository.GetRole(PermissionRole.CreateFromTag(permission.Role));

			entry = CreateEntry(permissionOwner, level, role, permission);

			return true;
		}

		/// <summary>
		/// Checks inputs against the available owners and the internal levels, then builds a fresh
		/// backend Permission. The new entry keeps the available-owner and internal-level
		/// instances, not the caller's.
		/// </summary>
		private bool TryCreateNewEntry(ICorePermissionOwner permissionOwner, ICorePermissionRole role, ICoreDirectPermissionLevel level, out ICoreDirectPermissionEntry newEntry)
		{
			newEntry = null;

			ICorePermissionOwner availableOwner;
			ICoreDirectPermissionLevel internalLevel;

			if (permissionOwner == null || role == null || level == null ||
			    !AvailablePermissionOwners.TryGetByGuid(permissionOwner.Gguid, out availableOwner) ||
			    !TryGetInternalLevel(level.Type, out internalLevel))
			{
				return false;
			}

			var backendEntry = new Permission
			{
				RightOwnerGguid = permissionOwner.Gguid,
				AccessRight = (Permission.Right)internalLevel.BackendLevel.GetValueOrDefault(),
				Role = (role.IsEmpty ? PermissionRole.Empty : PermissionRole.CreateFromId(role.Id)).ToTag()
			};

			newEntry = CreateEntry(availableOwner, internalLevel, role, backendEntry);

			return true;
		}

		private ICoreDirectPermissionEntry CreateEntry(ICorePermissionOwner permissionOwner, ICoreDirectPermissionLevel level, ICorePermissionRole role, Permission backendEntry)
		{
			// An entry counts as invited when its role is not empty and equals the object type's
			// invited role. If the type has no invited role, no entry is invited.
			var invited = !role.IsEmpty &&
			              _corePermissionRoleRepository.TryGetInvitedRole(_coreDataObject.ObjectType,
				              out ICorePermissionRole invitedRole) &&
			              role.Equals(invitedRole);

			return new CoreDirectPermissionEntry(permissionOwner, level, role, backendEntry, invited);
		}

		public bool Editable { get; }

		public void Set(ICorePermissionOwner permissionOwner, ICoreDirectPermissionLevel level)
		{
			Set(permissionOwner, _corePermissionRoleRepository.Empty, level);
		}

		/// <summary>
		/// Entries are keyed by owner and role together, so one owner can hold one empty-role entry
		/// and one invited-role entry at the same time.
		/// </summary>
		public void Set(ICorePermissionOwner permissionOwner, ICorePermissionRole role, ICoreDirectPermissionLevel level)
		{
			if (!Editable)
			{
				return;
			}

			if (permissionOwner == null || role == null || level == null)
			{
				return;
			}

			var existingEntry = EntryList.FirstOrDefault(entry => entry.Owner.Equals(permissionOwner) && entry.Role.Equals(role));

			// Setting the same level again does nothing, so no events are raised.
			if (existingEntry != null && existingEntry.Level.Equals(level))
			{
				return;
			}

			if (!TryCreateNewEntry(permissionOwner, role, level, out ICoreDirectPermissionEntry newEntry))
			{
				return;
			}

			// The new entry is validated before the old one is removed, so a failed
			// TryCreateNewEntry leaves the list unchanged. A level change raises Removed and then
			// Added, unless batched.
			if (existingEntry != null)
			{
				RemoveInternal(existingEntry);
			}

			AddInternal(newEntry);
		}

		public void Remove(ICoreDirectPermissionEntry entryToRemove)
		{
			if (!Editable)
			{
				return;
			}

			if (entryToRemove == null)
			{
				return;
			}

			var existingEntry = EntryList.FirstOrDefault(entry => entry.Equals(entryToRemove));

			if (existingEntry == null)
			{
				return;
			}

			RemoveInternal(existingEntry);
		}

		public void Replace(IEnumerable<ICoreDirectPermissionEntry> entries)
		{
			if (!Editable)
			{
				return;
			}

			// Each incoming entry is rebuilt through TryCreateNewEntry, and entries that fail
			// validation are silently left out of the replacement.
			var newEntries = entries.SelectByTry((ICoreDirectPermissionEntry entry, out ICoreDirectPermissionEntry newEntry) => TryCreateNewEntry(entry.Owner, entry.Role, entry.Level, out newEntry));

			ReplaceInternal(newEntries);
		}

		public void Clear()
		{
			if (!Editable)
			{
				return;
			}

			// ToArray snapshots the list because RemoveMultipleInternal removes items from
			// EntryList while iterating.
			RemoveMultipleInternal(EntryList.ToArray());
		}

		public bool CanInvite => Editable && _corePermissionRoleRepository.TryGetInvitedRole(_coreDataObject.ObjectType, out ICorePermissionRole _);

		/// <summary>
		/// True only when the session user's first matching entry carries the invited role.
		/// </summary>
		public bool IsCurrentUserInvited
		{
			get
			{
				if (_isExchangeSyncRecord)
				{
					return false;
				}

				var currentUserEntry = CurrentUserEntry;

				return currentUserEntry != null && currentUserEntry.Invited;
			}
		}

		public IEnumerable<CorePermissionInvitationResponse> AvailableInvitationResponses => GetAvailableInvitationResponses();

		/// <summary>
		/// An iterator method: nothing here runs until it is enumerated, and for sync records the
		/// sequence is empty.
		/// </summary>
		private IEnumerable<CorePermissionInvitationResponse> GetAvailableInvitationResponses()
		{
			if (_isExchangeSyncRecord)
			{
				yield break;
			}

			yield return CorePermissionInvitationResponse.Accept;
			yield return CorePermissionInvitationResponse.Decline;
		}

		/// <summary>
		/// Invitations always use the FullAccess level. If that level or the object type's invited
		/// role is missing, nothing changes.
		/// </summary>
		public void Invite(ICorePermissionOwner permissionOwner)
		{
			if (!Editable)
			{
				return;
			}

			if (permissionOwner == null)
			{
				return;
			}

			if (!TryGetLevel(CoreDirectPermissionLevelType.FullAccess, out ICoreDirectPermissionLevel level))
			{
				return;
			}

			if (!_corePermissionRoleRepository.TryGetInvitedRole(_coreDataObject.ObjectType, out ICorePermissionRole invitedRole))
			{
				return;
			}

			// Matches by owner only, whatever the role, so any existing entry for this owner gets
			// replaced below.
			var existingEntry = EntryList.FirstOrDefault(entry => entry.Owner.Equals(permissionOwner));

			if (existingEntry != null && existingEntry.Invited)
			{
				return;
			}

			BatchChange(() =>
			{
				// Inviting the session owner gives a plain empty-role entry rather than an
				// invitation. If one already exists at FullAccess, it is left unchanged.
				if (permissionOwner.Gguid == _session.Owner.Guid)
				{
					if (existingEntry != null)
					{
						if (existingEntry.Level.Equals(level))
						{
							return;
						}
						
						Remove(existingEntry);
					}

					Set(permissionOwner, level);
				}
				else
				{
					if (existingEntry != null)
					{
						Remove(existingEntry);
					}

					Set(permissionOwner, invitedRole, level);
				}
			});
		}

		/// <summary>
		/// Works only on the session user's own invited entry.
		/// </summary>
		public void RespondToInvitation(CorePermissionInvitationResponse invitationResponse)
		{
			if (!Editable || _isExchangeSyncRecord)
			{
				return;
			}

			var currentUserEntry = CurrentUserEntry;

			if (currentUserEntry == null || !currentUserEntry.Invited)
			{
				return;
			}

			switch (invitationResponse)
			{
				case CorePermissionInvitationResponse.Accept:
					// Accept first adds an empty-role entry at the same level. The invited entry
					// is removed only if that empty-role entry now exists, so a failed Set leaves
					// the invitation in place.
					BatchChange(() =>
					{
						Set(currentUserEntry.Owner, currentUserEntry.Level);

						if (EntryList.Any(entry => entry.Owner.Equals(currentUserEntry.Owner) && entry.Role.Equals(_corePermissionRoleRepository.Empty)))
						{
							Remove(currentUserEntry);
						}
					});
					break;
				// Decline removes the invited entry and grants nothing in its place.
				case CorePermissionInvitationResponse.Decline:
					Remove(currentUserEntry);
					break;
			}
		}

		public CoreDataObjectWritabilityOverride DataObjectWritabilityOverride => GetDataObjectWritabilityOverride();

		/// <summary>
		/// While the session user holds an open invitation, deletion of the object is disabled.
		/// </summary>
		private CoreDataObjectWritabilityOverride GetDataObjectWritabilityOverride()
		{
			return IsCurrentUserInvited
				? CoreDataObjectWritabilityOverride.DisableDeletion
				: CoreDataObjectWritabilityOverride.None;
		}

		/// <summary>
		/// Order is list first, then backend, then events, so listeners see EntryList already
		/// updated.
		/// </summary>
		private void AddInternal(ICoreDirectPermissionEntry entryToAdd)
		{
			EntryList.Add(entryToAdd);

			_permissionsChangeListener?.ExecuteSuppressed(() => _wrappedPermissions.Add(entryToAdd.BackendEntry));

			NotifySingleChange(CoreDirectPermissionsChangedEventAction.Added, entryToAdd);
		}

		private void AddMultipleInternal(IEnumerable<ICoreDirectPermissionEntry> entriesToAdd)
		{
			var entriesToAddArray = entriesToAdd.ToArray();

			EntryList.AddRange(entriesToAddArray);

			_permissionsChangeListener?.ExecuteSuppressed(() =>
				_wrappedPermissions.AddRange(entriesToAddArray.Select(entry => entry.BackendEntry)));

			NotifyMultipleChanges(CoreDirectPermissionsChangedEventAction.Added, entriesToAddArray);
		}

		private void RemoveInternal(ICoreDirectPermissionEntry entryToRemove)
		{
			EntryList.Remove(entryToRemove);

			_permissionsChangeListener?.ExecuteSuppressed(() => _wrappedPermissions.Remove(entryToRemove.BackendEntry));

			NotifySingleChange(CoreDirectPermissionsChangedEventAction.Removed, entryToRemove);
		}

		/// <summary>
		/// Only entries actually found in EntryList are written back and reported. If none were
		/// found, no backend call is made and no events are raised.
		/// </summary>
		private void RemoveMultipleInternal(IEnumerable<ICoreDirectPermissionEntry> entriesToRemove)
		{
			var removedEntryList = new List<ICoreDirectPermissionEntry>();

			foreach (var entry in entriesToRemove)
			{
				if (EntryList.Remove(entry))
				{
					removedEntryList.Add(entry);
				}
			}

			if (!removedEntryList.Any())
			{
				return;
			}

			_permissionsChangeListener?.ExecuteSuppressed(() =>
				_wrappedPermissions.RemoveRange(removedEntryList.Select(entry => entry.BackendEntry)));

			NotifyMultipleChanges(CoreDirectPermissionsChangedEventAction.Removed, removedEntryList);
		}

		/// <summary>
		/// The old list is copied before clearing, so NotifyDifference can compare it with the new
		/// content. The whole backend collection is then replaced with the new entries' backend
		/// objects.
		/// </summary>
		private void ReplaceInternal(IEnumerable<ICoreDirectPermissionEntry> newEntries)
		{
			// create a temp copy
			var oldEntryList = new List<ICoreDirectPermissionEntry>(EntryList);
			var newEntryList = newEntries.ToList();

			EntryList.Clear();
			EntryList.AddRange(newEntryList);

			// Runs through the same listener whose callback is OnWrappedPermissionsChanged.
			_permissionsChangeListener?.ExecuteSuppressed(() =>
				_wrappedPermissions.Replace(EntryList.Select(entry => entry.BackendEntry)));

			NotifyDifference(oldEntryList);
		}

		public event CoreDirectPermissionsChangedEventHandler Changed;

		/// <summary>
		/// On an outside change to the backend collection, the entries are rebuilt from it and
		/// replaced. Only the net difference is reported to listeners.
		/// </summary>
		private void OnWrappedPermissionsChanged(object sender, EventArgs eventArgs)
		{
			var newEntries = CreateEntryList();

			ReplaceInternal(newEntries);
		}

		/// <summary>
		/// Batches can nest: only the call that moves _batchCount from 0 takes the snapshot. Only
		/// the call that brings it back to 0 reports the difference, and the finally block ensures
		/// this even if the action throws.
		/// </summary>
		public void BatchChange(Action changeAction)
		{
			Monitor.Enter(_batchLock);

			if (_batchCount == 0)
			{
				_oldEntriesInBatch = new List<ICoreDirectPermissionEntry>(EntryList);
			}

			_batchCount++;

			try
			{
				changeAction();
			}
			finally
			{
				_batchCount--;

				var batchFinished = _batchCount == 0;

				// The lock is released before notifying, so Changed and CollectionChanged handlers
				// run outside it.
				Monitor.Exit(_batchLock);

				if (batchFinished)
				{
					NotifyDifference(_oldEntriesInBatch);
					_oldEntriesInBatch = null;
				}
			}
		}

		/// <summary>
		/// Within a batch, single and multiple notifications are dropped here, because the batch
		/// end reports the net result instead.
		/// </summary>
		private void NotifySingleChange(CoreDirectPermissionsChangedEventAction action, ICoreDirectPermissionEntry entry)
		{
			if (_batchCount > 0)
			{
				return;
			}

			TriggerChange(action, new[] { entry });
			TriggerBackendCollectionChange();
		}

		private void NotifyMultipleChanges(CoreDirectPermissionsChangedEventAction action, ICollection<ICoreDirectPermissionEntry> entries)
		{
			if (_batchCount > 0)
			{
				return;
			}

			if (!entries.Any())
			{
				return;
			}

			TriggerChange(action, entries);
			TriggerBackendCollectionChange();
		}

		private void NotifyDifference(List<ICoreDirectPermissionEntry> oldEntries)
		{
			if (_batchCount > 0)
			{
				return;
			}

			// The difference uses the entries' own equality. An entry removed and re-added as an
			// equal object within a batch is reported as neither removed nor added.
			var removedEntries = oldEntries.Except(EntryList).ToList();
			var addedEntries = EntryList.Except(oldEntries).ToList();

			if (removedEntries.Any())
			{
				TriggerChange(CoreDirectPermissionsChangedEventAction.Removed, removedEntries);
			}

			if (addedEntries.Any())
			{
				TriggerChange(CoreDirectPermissionsChangedEventAction.Added, addedEntries);
			}

			// CollectionChanged is raised at most once per difference, after both Changed events.
			if (removedEntries.Any() || addedEntries.Any())
			{
				TriggerBackendCollectionChange();
			}
		}

		private void TriggerChange(CoreDirectPermissionsChangedEventAction action, ICollection<ICoreDirectPermissionEntry> entries)
		{
			Changed?.Invoke(_coreDataObject, new CoreDirectPermissionsChangedEventArgs(action, entries));
		}

		/// <summary>
		/// Returns null when there is no backend collection to mirror.
		/// </summary>
		public IPermissionCollection AsPermissionCollection => _wrappedPermissions != null ? this : null;

		int IReadOnlyCollection<Permission>.Count => EntryList.Count;

		public event EventHandler CollectionChanged;

		/// <summary>
		/// Duplicates are detected by equality of backend entries. A permission whose owner cannot
		/// be resolved is ignored.
		/// </summary>
		void IPermissionCollection.Add(Permission permission)
		{
			if (FindEntryFromBackendEntry(permission) != null)
			{
				return;
			}

			var entry = ConstructEntryFromBackendEntry(permission);

			if (entry != null)
			{
				AddInternal(entry);
			}
		}

		/// <summary>
		/// The filter is lazy: FindEntryFromBackendEntry runs when AddMultipleInternal calls
		/// ToArray, before EntryList is changed.
		/// </summary>
		void IPermissionCollection.AddRange(IEnumerable<Permission> permissions)
		{
			var entries = permissions.Where(backendEntry => FindEntryFromBackendEntry(backendEntry) == null).Select(ConstructEntryFromBackendEntry).Where(entry => entry != null);

			AddMultipleInternal(entries);
		}

		bool IPermissionCollection.Remove(Permission permission)
		{
			var entry = FindEntryFromBackendEntry(permission);

			if (entry != null)
			{
				RemoveInternal(entry);
			}

			return entry != null;
		}

		void IPermissionCollection.RemoveRange(IEnumerable<Permission> permissions)
		{
			var entries = permissions.Select(FindEntryFromBackendEntry).Where(entry => entry != null);

			RemoveMultipleInternal(entries);
		}

		/// <summary>
		/// Permissions that cannot be mapped to an entry are dropped, so Count may end up lower
		/// than the number of permissions passed in.
		/// </summary>
		void IPermissionCollection.Replace(IEnumerable<Permission> newPermissions)
		{
			var newEntries = newPermissions.Select(ConstructEntryFromBackendEntry).Where(backendEntry => backendEntry != null);

			ReplaceInternal(newEntries);
		}

		private ICoreDirectPermissionEntry ConstructEntryFromBackendEntry(Permission backendEntry)
		{
			ICorePermissionOwner permissionOwner;
			ICoreDirectPermissionLevel level;

			if (!GetAllOwners().TryGetByGuid(backendEntry.RightOwnerGguid, out permissionOwner) || !TryGetLevel((PermissionRight)backendEntry.AccessRight, true, out level))
			{
				return null;
			}

			var role = _corePermissionRoleRepository.GetRole(PermissionRole.CreateFromTag(backendEntry.Role));

			return CreateEntry(permissionOwner, level, role, backendEntry);
		}

		private ICoreDirectPermissionEntry FindEntryFromBackendEntry(Permission backendEntry)
		{
			// Linear search over EntryList by backend-entry equality.
			return EntryList.FirstOrDefault(entry => entry.BackendEntry.Equals(backendEntry));
		}

		private void TriggerBackendCollectionChange()
		{
			CollectionChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Enumerates the backend entries of EntryList. This includes new entries not yet read from
		/// the backend, and leaves out stored permissions whose owner could not be resolved.
		/// </summary>
		IEnumerator<Permission> IEnumerable<Permission>.GetEnumerator()
		{
			return EntryList.Select(entry => entry.BackendEntry).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<Permission>)this).GetEnumerator();
		}
	}
}
