/*
 * Duplicates a saved data object through the backend, then commits the copy. DuplicateAsync checks
 * IsDuplicatable and asks the backend for a copy. It wraps the copy in a new core data object,
 * marks that object's Duplication handler as a duplicate and, when permissions are copied, re-adds
 * the external permission entries. CommitAsync is then called on the duplicate's handler. It pulls
 * the appointment sync permission out of the saving object, commits the object, and applies that
 * permission in a second update; if that update fails, the failure is only logged. Null is a
 * shared instance that refuses both operations.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data.Handler.Permission.External;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.Duplication
{
   internal class CoreDuplicationHandler : CoreDataHandlerBase, ICoreDuplicationHandler
   {
      /// <summary>
      /// Used only to log a failed sync-permission update after the commit has already succeeded.
      /// </summary>
      protected static readonly VelreRa.Logging.ILogger Logger = VelreRa.Logging.LogManager.Get<CoreDuplicationHandler>();

      private readonly IServerFeatureSet _serverFeatureSet;
      private readonly ISession _session;
      private readonly IBackend _backend;
      private readonly ICoreDataObjectFactory _coreDataObjectFactory;

      public bool IsDuplicatable
      {
         get
         {
            // All four conditions must hold: the server feature is available, the object is not
            // new, its IsSystemDuplicatable field reads true, and it is not an appointment whose
            // external permission kind is ExchangeSync.
            return _serverFeatureSet.DataObjectDuplication.IsAvailable
                   && !CoreDataObject.IsNew
                   && CoreDataObject[FieldNames.IsSystemDuplicatable].GetValue<bool>()
                   && !IsExchangeSyncAppointment;
         }
      }

      private bool IsExchangeSyncAppointment => CoreDataObject.ObjectTypeName == ObjectTypeNames.Appointment
                                                && CoreDataObject.Permissions.External.Available
                                                && CoreDataObject.Permissions.External.Kind == CoreExternalPermissionKind.ExchangeSync;

      /// <summary>
      /// Set only through the explicit MarkAsDuplicate, which DuplicateAsync calls on the new
      /// object's Duplication handler, so the source object's handler keeps false.
      /// </summary>
      public bool IsDuplicate { get; private set; }

      internal static ICoreDuplicationHandler Null { get; } = new NullCoreDuplicationHandler();

      public CoreDuplicationHandler(IServerFeatureSet serverFeatureSet,
                                    ISession session,
                                    IBackend backend,
                                    ICoreDataObjectFactory coreDataObjectFactory,
                                    ICoreDataObject coreDataObject)
         : base(coreDataObject)
      {
         _serverFeatureSet = serverFeatureSet;
         _session = session;
         _backend = backend;
         _coreDataObjectFactory = coreDataObjectFactory;
      }

      public async Task<ICoreDataObject> DuplicateAsync(bool duplicatePermissions, bool duplicateLinks, CancellationToken cancellationToken = default)
      {
         if (!IsDuplicatable)
         {
            throw new CoreDataObjectDuplicationException("Current data object is not duplicatable.");
         }

         IDataObject duplicatedDataObject;
         try
         {
            // A backend failure of any type is wrapped in CoreDataObjectDuplicationException, with
            // the original exception as the inner one.
            duplicatedDataObject = await _backend.DuplicateDataObject(CoreDataObject.ObjectTypeName,
                                                                      CoreDataObject.GGUID,
                                                                      duplicateLinks,
                                                                      duplicatePermissions,
                                                                      cancellationToken);
         }
         catch (Exception exception)
         {
            throw new CoreDataObjectDuplicationException("Failed duplicating data object.", exception);
         }

         // The copy is wrapped in a SavingDataObject and keeps the source's ObjectType.
         // CommitAsync fails unless TryGetSavingDataObject finds such a wrapper.
         var duplicatedCoreDataObject = _coreDataObjectFactory.Create(new SavingDataObject(duplicatedDataObject), CoreDataObject.ObjectType);
         duplicatedCoreDataObject.Duplication.MarkAsDuplicate();

         // External permission owners are copied only when permissions were duplicated. Links need
         // no follow-up here.
         if (duplicatePermissions)
         {
            CopyExternalPermissionOwners(duplicatedCoreDataObject);
         }
         return duplicatedCoreDataObject;
      }

      private void CopyExternalPermissionOwners(ICoreDataObject duplicatedCoreDataObject)
      {
         // Nothing is copied when the source has no external permissions available or has no
         // entries.
         if (!CoreDataObject.Permissions.External.Available || !CoreDataObject.Permissions.External.Entries.Any())
         {
            return;
         }

         // If the session owner is among the source's available direct permission owners, that
         // owner becomes Organizer on the copy.
         if (CoreDataObject.Permissions.Direct.AvailablePermissionOwners.TryGetByGuid(_session.Owner.Guid, out ICorePermissionOwner owner))
         {
            duplicatedCoreDataObject.Permissions.External.Set(owner, CorePermissionInvitationStatus.Organizer);
         }

         // Each remaining entry that is not an internal owner is re-added by display name, email
         // address and owner guid with NoResponse status, so no earlier response carries over to
         // the copy.
         foreach (var entry in CoreDataObject.Permissions.External.Entries.Where(entry => !entry.IsInternalOwner))
         {
            duplicatedCoreDataObject.Permissions.External.Set(entry.DisplayName, entry.EmailAddress, CorePermissionInvitationStatus.NoResponse, entry.OwnerGuid);
         }
      }

      public async Task<CoreDataObjectTag> CommitAsync(CancellationToken cancellationToken = default)
      {
         if (!IsDuplicate)
         {
            throw new CoreDataObjectDuplicationException("Current data object is not a duplicate.");
         }

         // The object must wrap a SavingDataObject, as the copies created by DuplicateAsync do.
         if (!TryGetSavingDataObject(out SavingDataObject savingDataObject))
         {
            throw new CoreDataObjectDuplicationException("Current data object is not an editing data object.");
         }

         try
         {
            // Done before the commit because it can also clear the sync state field on the saving
            // object that is about to be committed.
            var syncPermissions = ExtractSyncPermissions(savingDataObject);

            // Failures in extraction or in the commit are wrapped in
            // CoreDataObjectDuplicationException. A failing follow-up update is not wrapped, since
            // that method catches its own errors.
            var committedDataObjectTag = await _backend.CommitDuplicatedDataObject(savingDataObject, cancellationToken);

            if (syncPermissions != null)
            {
               committedDataObjectTag = await UpdateCommittedDataObjectWithSyncPermissionsAsync(committedDataObjectTag, syncPermissions, cancellationToken);
            }
            // The tag uses this object's ObjectType with the gguid and ETag of the last successful
            // write, which is the sync-permission update when one was made and succeeded.
            return new CoreDataObjectTag(CoreDataObject.ObjectType, committedDataObjectTag.GGUID, committedDataObjectTag.ETag);
         }
         catch (Exception exception)
         {
            throw new CoreDataObjectDuplicationException("Failed committing duplicate data object.", exception);
         }
      }

      /// <summary>
      /// Returns the sync permission only for an appointment whose SyncPermission has at least one
      /// external owner, otherwise null. Separately, for any appointment that has a SyncPermission,
      /// a non-null sync state other than -30 or -31 is cleared. For example, a sync state of 5
      /// becomes null, while -30 is kept.
      /// </summary>
      private SyncPermission ExtractSyncPermissions(SavingDataObject savingDataObject)
      {
         if (savingDataObject.ObjectTypeName != ObjectTypeNames.Appointment
             || savingDataObject.SyncPermission == null)
         {
            return null;
         }

         var syncPermissions = savingDataObject.SyncPermission.ExternalOwners != null && savingDataObject.SyncPermission.ExternalOwners.Any()
                                  ? savingDataObject.SyncPermission
                                  : null;
         var syncState = savingDataObject.GetField<int?>(FieldNames.Appointment.SyncState);

         if (syncState != null
             && syncState != -30
             && syncState != -31)
         {
            savingDataObject.SetField(FieldNames.Appointment.SyncState, null);
         }
         return syncPermissions;
      }

      private async Task<DataObjectTag> UpdateCommittedDataObjectWithSyncPermissionsAsync(DataObjectTag committedDataObjectTag,
                                                                                          SyncPermission syncPermissions,
                                                                                          CancellationToken cancellationToken)
      {
         try
         {
            // Re-reads the committed object with only the Gguid field requested, then builds a
            // minimal SavingDataObject from it that carries the extracted sync permission.
            var committedDataObject = await _backend.GetDataObject(committedDataObjectTag.ObjectTypeName,
                                                                   committedDataObjectTag.GGUID,
                                                                   false,
                                                                   false,
                                                                   false,
                                                                   new FieldName[]
                                                                   {
                                                                      FieldNames.Gguid
                                                                   },
                                                                   null,
                                                                   cancellationToken);
            var savingDataObject = new SavingDataObject(committedDataObject)
                                   {
                                      SyncPermission = syncPermissions
                                   };
            var committedDataObjectTagWithUpdatedSyncPermissions = await _backend.UpdateSyncDataObject(savingDataObject, false);

            return committedDataObjectTagWithUpdatedSyncPermissions;
         }
         catch (Exception exception)
         {
            // The commit has already succeeded, so a failure here is logged as a warning and the
            // tag from the commit is returned instead of failing the whole operation.
            Logger.Warn("Failed setting external permissions of the duplicate.", exception);
            return committedDataObjectTag;
         }
      }

      /// <summary>
      /// This is an explicit interface implementation, so MarkAsDuplicate can only be reached
      /// through ICoreDuplicationHandler and not through the class itself.
      /// </summary>
      void ICoreDuplicationHandler.MarkAsDuplicate()
      {
         IsDuplicate = true;
      }
   }
}
