/*
 * Tracks pending changes to a permission's external recipients: the plain email addresses and the
 * internal owners. It compares them against the entries it was built from, without touching those
 * entries. Add and Remove calls only edit the added and removed sets, so an add followed by a
 * remove of the same item cancels out. The read methods combine the original entries with these
 * sets when asked. Commit passes the sets and the invitation status to the callback and returns
 * its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.DomainEntity;
using VelreRa.Extensions;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Editor
{
    public class ExternalPermissionsEditorData
    {
        private readonly CorePermissionInvitationStatus _invitationStatus;

        private readonly ICoreExternalPermissionEntry _organizerEntry;

        /// <summary>
        /// The original entries keyed by email with culture-aware, case-insensitive lookup, so
        /// later Contains and TryGetValue checks ignore case.
        /// </summary>
        private readonly IReadOnlyDictionary<string, ICoreExternalPermissionEntry> _entries;

        /// <summary>
        /// Addresses not among the original entries, keyed case-insensitively so re-adding in
        /// another case overwrites rather than duplicates.
        /// </summary>
        private readonly Dictionary<string, ExternalPermissionEditorAddedEmailAddress> _addedEmailAddresses = new Dictionary<string, ExternalPermissionEditorAddedEmailAddress>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Original non-internal entries marked for removal; Add takes an address back out of here.
        /// </summary>
        private readonly Dictionary<string, ICoreExternalPermissionEntry> _removedEmailAddressEntries = new Dictionary<string, ICoreExternalPermissionEntry>(StringComparer.OrdinalIgnoreCase);

        private readonly ExternalPermissionsEditorCallback _callback;

        private readonly ICorePermissionOwnerCollection _allInternalOwners;

        /// <summary>
        /// Added and removed internal owners are keyed by owner Gguid rather than email.
        /// </summary>
        private readonly Dictionary<GUID, ICorePermissionOwner> _addedInternalOwners = new Dictionary<GUID, ICorePermissionOwner>();
        private readonly Dictionary<GUID, ICoreExternalPermissionEntry> _removedInternalOwnerEntries = new Dictionary<GUID, ICoreExternalPermissionEntry>();

        public ExternalPermissionsEditorData(CorePermissionInvitationStatus invitationStatus, IEnumerable<ICoreExternalPermissionEntry> entries, ICoreExternalPermissionEntry organizerEntry, ICorePermissionOwnerCollection allInternalOwners, ExternalPermissionsEditorCallback callback)
        {
            _invitationStatus = invitationStatus;

            _organizerEntry = organizerEntry;

            _allInternalOwners = allInternalOwners;

            _callback = callback;

            _entries = entries.ToDictionarySafe(StringComparer.CurrentCultureIgnoreCase, entry => entry.EmailAddress);
        }

        public IEnumerable<string> GetEmailAddresses()
        {
            // Combines original non-internal addresses with added ones, then drops removed ones.
            // For example, originals {a, b} plus added {c} minus removed {b} gives {a, c}.
            return _entries.Where(entryPair => !entryPair.Value.IsInternalOwner).Select(entryPair => entryPair.Key).Concat(_addedEmailAddresses.Keys).Except(_removedEmailAddressEntries.Keys, StringComparer.OrdinalIgnoreCase).Distinct(StringComparer.OrdinalIgnoreCase);
        }

        public void Add(string emailAddress, GUID addressGuid = null)
        {
            // Null or empty input is ignored. While the invitation is not accepted, an exact match
            // of the organizer's address is also ignored.
            if (String.IsNullOrEmpty(emailAddress) || IsImmutableOrganizerEmailAddress(emailAddress))
            {
                return;
            }

            // Undoes an earlier Remove. For an original address, Remove then Add leaves no net
            // change, because the next check does not record it as added.
            if (_removedEmailAddressEntries.ContainsKey(emailAddress))
            {
                _removedEmailAddressEntries.Remove(emailAddress);
            }

            if (!_entries.ContainsKey(emailAddress))
            {
                _addedEmailAddresses[emailAddress] = new ExternalPermissionEditorAddedEmailAddress(emailAddress, addressGuid);
            }
        }

        public void Remove(string emailAddress)
        {
            if (String.IsNullOrEmpty(emailAddress))
            {
                return;
            }

            // An address added in this session is simply forgotten. Only an original entry needs a
            // removal record.
            _addedEmailAddresses.Remove(emailAddress);

            if (_entries.TryGetValue(emailAddress, out var entry))
            {
                // Internal-owner entries are left to the owner overload of Remove.
                if (!entry.IsInternalOwner)
                {
                    _removedEmailAddressEntries[entry.EmailAddress] = entry;
                }
            }
        }

        private bool IsImmutableOrganizerEmailAddress(string emailAddress)
        {
            return _organizerEntry != null && _invitationStatus != CorePermissionInvitationStatus.Accepted && String.Equals(_organizerEntry.EmailAddress, emailAddress);
        }

        public IEnumerable<ICorePermissionOwner> AvailableInternalOwners => GetAvailableInternalOwners();

        private IEnumerable<ICorePermissionOwner> GetAvailableInternalOwners()
        {
            // The organizer is withheld from the available owners only while it is an internal
            // owner and the invitation is not accepted.
            var organizerOwnerGuid = _organizerEntry?.IsInternalOwner == true ? _organizerEntry.OwnerGuid : null;
            if (organizerOwnerGuid == null || _invitationStatus == CorePermissionInvitationStatus.Accepted)
            {
                return _allInternalOwners;
            }

            return _allInternalOwners.Where(owner => owner.Gguid != organizerOwnerGuid);
        }

        public IEnumerable<ICorePermissionOwner> GetInternalOwners()
        {
            // Lazily yields original internal owners whose GUIDs are not marked removed and which
            // still resolve in the full owner collection, so the results reflect state at
            // enumeration time.
            foreach (var entryGuid in _entries.Where(entryPair => entryPair.Value.IsInternalOwner).Select(entryPair => entryPair.Value.OwnerGuid).NotNull().Except(_removedInternalOwnerEntries.Keys))
            {
                if (_allInternalOwners.TryGetByGuid(entryGuid, out var owner))
                {
                    yield return owner;
                }
            }

            // Added owners follow the originals.
            foreach (var owner in _addedInternalOwners.Values)
            {
                yield return owner;
            }
        }

        public void Add(ICorePermissionOwner internalOwner)
        {
            // Rejects null owners, owners without an email, and the organizer owner while it
            // cannot be changed.
            if (internalOwner == null || String.IsNullOrEmpty(internalOwner.EmailAddress) || IsImmutableOrganizerOwner(internalOwner))
            {
                return;
            }

            _removedInternalOwnerEntries.Remove(internalOwner.Gguid);

            // Owners whose email is already an original entry are not re-added. Clearing the
            // removal above is enough to restore them.
            if (!_entries.ContainsKey(internalOwner.EmailAddress))
            {
                _addedInternalOwners[internalOwner.Gguid] = internalOwner;
            }
        }

        public void Remove(ICorePermissionOwner internalOwner)
        {
            if (internalOwner == null || String.IsNullOrEmpty(internalOwner.EmailAddress))
            {
                return;
            }

            _addedInternalOwners.Remove(internalOwner.Gguid);

            if (_entries.TryGetValue(internalOwner.EmailAddress, out var entry))
            {
                if (entry.IsInternalOwner)
                {
                    // The removal is keyed by the owner's Gguid, matching the keys excluded in
                    // GetInternalOwners.
                    _removedInternalOwnerEntries[internalOwner.Gguid] = entry;
                }
            }
        }

        private bool IsImmutableOrganizerOwner(ICorePermissionOwner owner)
        {
            return _organizerEntry?.IsInternalOwner == true && _organizerEntry.OwnerGuid != null && _invitationStatus != CorePermissionInvitationStatus.Accepted && owner.Gguid == _organizerEntry.OwnerGuid;
        }

        public bool Commit()
        {
            // The pending sets are copied to arrays and left uncleared, so the editor's state is
            // unchanged after Commit.
            var addedEmailAddresses = _addedEmailAddresses.Values.ToArray();
            var addedInternalOwners = _addedInternalOwners.Values.ToArray();
            // Removed plain addresses and removed internal owners reach the callback as one
            // combined list of original entries.
            var removedEntries = _removedEmailAddressEntries.Values.Concat(_removedInternalOwnerEntries.Values).ToArray();

            return _callback.Invoke(_invitationStatus, addedEmailAddresses, addedInternalOwners, removedEntries);
        }
    }
}
