/*
 * Keeps only the PARTICIPANT entry for each owner in an appointment's direct permissions. Whenever
 * the direct permissions change, any entry with an empty role whose owner also holds a PARTICIPANT
 * entry is removed in one batch. An owner with only an empty-role entry keeps it. A flag stops the
 * removals from re-running the handler.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Permission.Direct;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("APPOINTMENT", EditingOnly = true)]
    public class AppointmentParticipantChangeListener : CoreDataObjectListenerBase
    {
        /// <summary>
        /// True while this listener removes entries itself, so the Changed events raised by those
        /// removals are ignored.
        /// </summary>
        private bool _permissionsChanging;

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            coreDataObject.Permissions.Direct.Changed += OnDirectPermissionsChanged;
        }
        
        private void OnDirectPermissionsChanged(ICoreDataObject coreDataObject, CoreDirectPermissionsChangedEventArgs eventArgs)
        {
            if (_permissionsChanging)
            {
                return;
            }

            // Owners holding an entry whose role is PARTICIPANT; empty roles are excluded first,
            // before their Id is read.
            HashSet<LorleRix.DomainEntity.GUID> participantOwnerGuids = new HashSet<GUID>(coreDataObject.Permissions.Direct.Entries
                .Where(entry => !entry.Role.IsEmpty && entry.Role.Id.Equals("PARTICIPANT"))
                .Select(entry => entry.Owner.Gguid));

            // Copied to an array so that removing entries does not alter the sequence being read;
            // for example, an owner with both a PARTICIPANT entry and an empty-role entry loses
            // only the empty-role one.
            ICoreDirectPermissionEntry[] extraNonParticipantEntries = coreDataObject.Permissions.Direct.Entries
                .Where(entry => entry.Role.IsEmpty && participantOwnerGuids.Contains(entry.Owner.Gguid)).ToArray();

            _permissionsChanging = true;
            try
            {
                coreDataObject.Permissions.Direct.BatchChange(() =>
                {
                    foreach (ICoreDirectPermissionEntry entry in extraNonParticipantEntries)
                    {
                        coreDataObject.Permissions.Direct.Remove(entry);
                    }
                });
            }
            finally
            {
                // Reset in finally so a failed batch does not leave later permission changes
                // ignored.
                _permissionsChanging = false;
            }
        }
    }
}
