/*
 * Sets the starting permissions of a new data object, but only when its object type is
 * user-sensitive. If external permissions are available and replace direct ones, the direct
 * entries are cleared. The session owner then becomes organizer, other requested owners are
 * invited with no response, and foreign access becomes private. Otherwise the requested entries
 * become direct permissions, and the session owner gets full access if no entry resulted. Foreign
 * access then takes the requested level, or confidential if none was given. Owners, roles and
 * levels that cannot be resolved are skipped without error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Permission.Role;
using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default
{
   /// <summary>
   ///    Sets <see cref="CorePermission">permissions</see> of a new
   ///    <see cref="ICoreDataObject">core data object</see>.
   /// </summary>
   public class PermissionInitializer : IDataObjectInitializer
   {
      /// <summary>
      /// Provides the current owner's GUID. That owner is made organizer or given default full
      /// access.
      /// </summary>
      private readonly ISession _session;
      /// <summary>
      /// Supplies the default role of each object type for the current-user entry.
      /// </summary>
      private readonly IBackendPermissionHandler _backendPermissionHandler;

      public PermissionInitializer(ISession session, IBackendPermissionHandler backendPermissionHandler)
      {
         _session = session;
         _backendPermissionHandler = backendPermissionHandler;
      }

      #region Implementation of IDataObjectInitializer

      public Task InitializeDataObjectAsync(ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
      {
         if(!coreDataObject.ObjectTypeDefinition.IsUserSensitive)
         {
            return Task.CompletedTask;
         }

         // The external path needs both conditions. If external permissions are available but do
         // not replace direct ones, the direct path is taken.
         if(coreDataObject.Permissions.External.Available &&
                 coreDataObject.Permissions.External.ReplacesDirectPermissions)
         {
            SetExchangePermissions(coreDataObject, initializationParameters.PermissionsEntries);
            SetForeignAccessPermission(coreDataObject, CoreForeignAccessPermissionLevelType.Private);
         }
         else
         {
            SetDirectPermissions(coreDataObject, initializationParameters.PermissionsEntries);
            SetForeignAccessPermission(coreDataObject, initializationParameters.ForeignAccessPermissionLevel);
         }

         return Task.CompletedTask;
      }

      #endregion

      private void SetExchangePermissions(ICoreDataObject coreDataObject, IReadOnlyCollection<IDataObjectInitialPermissionEntry> initialPermissionEntries)
      {
         // The direct entries are cleared first, so the object carries only the external
         // invitations set below.
         coreDataObject.Permissions.Direct.Clear();

         // Looks owners up only among the external internal owners. A GUID not found there makes
         // the caller skip that entry.
         bool TryGetPermissionOwnerByGuid(GUID guid, out ICorePermissionOwner permissionOwner)
         {
            return coreDataObject.Permissions.External.AvailableInternalOwners.TryGetByGuid(guid, out permissionOwner);
         }

         // invite-owner should have administrative rights.
         if(TryGetPermissionOwnerByGuid(_session.Owner.Guid, out var ownerPermissionOwner))
         {
            coreDataObject.Permissions.External.Set(ownerPermissionOwner, CorePermissionInvitationStatus.Organizer);
         }

         // optional permissions indirect by lookup(s) should have lesser rights.
         foreach(var initialPermissionEntry in initialPermissionEntries ?? Enumerable.Empty<IDataObjectInitialPermissionEntry>())
         {
            // Skips the session owner, so the Organizer status set above is not overwritten with
            // NoResponse.
            if(initialPermissionEntry.PermissionOwnerGuid != _session.Owner.Guid)
            {
               if(TryGetPermissionOwnerByGuid(initialPermissionEntry.PermissionOwnerGuid, out var organizationPermissionOwner))
               {
                  coreDataObject.Permissions.External.Set(organizationPermissionOwner, CorePermissionInvitationStatus.NoResponse);
               }
            }
         }
      }

      private void SetDirectPermissions(ICoreDataObject coreDataObject, IReadOnlyCollection<IDataObjectInitialPermissionEntry> initialPermissionEntries)
      {
         // Add optional permissions.
         if(initialPermissionEntries != null && initialPermissionEntries.Any())
         {
            foreach(var initialPermissionEntry in initialPermissionEntries)
            {
               AddPermissionEntry(coreDataObject, initialPermissionEntry.PermissionOwnerGuid, initialPermissionEntry.RoleId,
                        initialPermissionEntry.LevelType);
            }
         }

         // Add current user with default permissions if no permissions were set yet.
         if(!coreDataObject.Permissions.Direct.Entries.Any())
         {
            // Runs whenever the direct entries are still empty. For example, this happens when no
            // entries were requested or when none of their owners or levels could be resolved.
            AddCurrentUser(coreDataObject);
         }
      }

      /// <summary>
      ///    Adds the current user (the one which is currently logged in) with its default permissions.
      /// </summary>
      /// <param name="coreDataObject">The data object.</param>
      private void AddCurrentUser(ICoreDataObject coreDataObject)
      {
         var defaultRoleOfCurrenObjectType = _backendPermissionHandler.GetDefaultRole(coreDataObject.ObjectTypeName);
         // If the object does not offer the type's default role, the role stays null and the entry
         // is set with its level only.
         if(!coreDataObject.Permissions.Direct.TryGetRole(defaultRoleOfCurrenObjectType, out var corePermissionRole))
         {
            corePermissionRole = null;
         }

         // sets the all permission level for the current user
         AddPermissionEntry(coreDataObject, _session.Owner.Guid, corePermissionRole, CoreDirectPermissionLevelType.FullAccess);
      }

      private void AddPermissionEntry(ICoreDataObject coreDataObject, GUID permissionOwnerGuid, string roleId, CoreDirectPermissionLevelType levelType)
      {
         // An empty id, or an id the object does not offer as a role, falls back to a level-only
         // entry instead of failing.
         if(!string.IsNullOrEmpty(roleId) &&
                 coreDataObject.Permissions.Direct.TryGetRole(PermissionRole.CreateFromId(roleId), out var role))
         {
            AddPermissionEntry(coreDataObject, permissionOwnerGuid, role, levelType);
         }
         else
         {
            // The cast selects the role-typed overload, because a bare null would match both
            // overloads.
            AddPermissionEntry(coreDataObject, permissionOwnerGuid, (ICorePermissionRole)null, levelType);
         }
      }

      private void AddPermissionEntry(ICoreDataObject coreDataObject, GUID permissionOwnerGuid, ICorePermissionRole role, CoreDirectPermissionLevelType levelType)
      {
         // An owner GUID that is not among the available owners adds nothing.
         if(!coreDataObject.Permissions.Direct.AvailablePermissionOwners.TryGetByGuid(permissionOwnerGuid, out var permissionOwner))
         {
            return;
         }
         // A level type the object does not offer adds nothing, even when the owner was found.
         if(!coreDataObject.Permissions.Direct.TryGetLevel(levelType, out var accessLevel))
         {
            return;
         }

         // With a role, the owner gets that role and the level; with no role, only the level is
         // set.
         if(role != null)
         {
            coreDataObject.Permissions.Direct.Set(permissionOwner, role, accessLevel);
         }
         else
         {
            coreDataObject.Permissions.Direct.Set(permissionOwner, accessLevel);
         }
      }

      private void SetForeignAccessPermission(ICoreDataObject coreDataObject, CoreForeignAccessPermissionLevelType? foreignAccessPermissionLevelType)
      {
         // A null level type becomes Confidential. If the object does not offer the resulting
         // level, the existing foreign-access level is kept.
         if(coreDataObject.Permissions.ForeignAccess.TryGetLevel(foreignAccessPermissionLevelType ?? CoreForeignAccessPermissionLevelType.Confidential,
                 out var foreignAccessLevel))
         {
            coreDataObject.Permissions.ForeignAccess.Level = foreignAccessLevel;
         }
      }
   }
}
