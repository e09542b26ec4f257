using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Permission.Role;

namespace DorvaLin.Core.Framework.Data.Handler.Permission.Direct {
    /// <summary>
    /// The handler manages the direct user pemissions for the given data object.
    /// Direct user permissions are currently only available for organizations.
    /// </summary>
    /// <remarks>
    /// Previously, user permissions were a property of the core data object.
    /// As user permissions are only available for organizations, the code has
    /// been restructured into its own handler. This is part of a larger
    /// initiative to clean up the core data object, by factoring out the
    /// type-specific parts into their own handlers, also allowing them
    /// to be loaded asynchroniously.
    /// </remarks>
    public interface ICoreDirectPermissionHandler {
        /// <summary>
        /// When false, Set, Remove, Replace and Clear are not meant to be used.
        /// </summary>
        bool Editable { get; }
        /// <summary>
        /// Internal override that can alter whether the whole record is writable, depending on
        /// permission state.
        /// </summary>
        internal CoreDataObjectWritabilityOverride DataObjectWritabilityOverride { get; }

        IReadOnlyCollection<ICoreDirectPermissionEntry> Entries { get; }
        /// <summary>
        /// Users or groups that can receive a direct permission entry.
        /// </summary>
        ICorePermissionOwnerCollection AvailablePermissionOwners { get; }

        /// <remarks>
        ///  It is typically never necessary to use this collection directly.
        /// </remarks>
        IEnumerable<ICoreDirectPermissionLevel> AvailableLevels { get; }
        /// <summary>
        /// Returns false when the level type is not among AvailableLevels.
        /// </summary>
        bool TryGetLevel( CoreDirectPermissionLevelType levelType, out ICoreDirectPermissionLevel level );

        /// <summary>
        /// Maps a backend role to the role model; false when there is no mapping.
        /// </summary>
        bool TryGetRole( LorleRix.DomainEntity.PermissionRole backendRole, out ICorePermissionRole role );

        /// <summary>
        /// Sets the level for an owner; the overload below also assigns a role.
        /// </summary>
        void Set( ICorePermissionOwner permissionOwner, ICoreDirectPermissionLevel level );
        void Set( ICorePermissionOwner permissionOwner, ICorePermissionRole role, ICoreDirectPermissionLevel level );

        /// <summary>
        /// Removes one entry and raises Changed unless inside BatchChange.
        /// </summary>
        void Remove( ICoreDirectPermissionEntry entry );

        /// <summary>
        /// Replaces all entries at once with the given set.
        /// </summary>
        void Replace( IEnumerable<ICoreDirectPermissionEntry> entries );

        /// <summary>
        /// Removes every entry.
        /// </summary>
        void Clear();

        /// <remarks>
        ///   This guards all changes from firing the <see cref="Changed"/> event.
        ///   Only after the change action block has completed this event will be fired.
        ///   This makes it possible to avoid that the event is fired multiple times.
        /// </remarks>
        void BatchChange( Action changeAction );

        /// <summary>
        /// Sends an Added or Removed action; inside BatchChange it fires once, after the block.
        /// </summary>
        event CoreDirectPermissionsChangedEventHandler Changed;

        /***************************** Invitations **************************************/

        /// <remarks>
        ///   Determines whether the current user can invite one or more of the
        ///   users that are in the entries collection. This depends on whether
        ///   all these users are assigned a role that permits them an invitation role.
        /// </remarks>
        bool CanInvite { get; }

        /// <remarks>
        ///   Determines whether the current user has been invited and as such
        ///   is expected to respond to a potential invitation through
        ///   the <see cref="RespondToInvitation(CorePermissionInvitationResponse)"/> method.
        /// </remarks>
        bool IsCurrentUserInvited { get; }

        /// <remarks>
        ///   The context (and subsequently the available invitation responses)
        ///   are defined by the <see cref="CorePermissionInvitationResponse"/> enum.
        ///   The available ones depend on the return value of <see cref="CanInvite"/>.
        /// </remarks>
        IEnumerable<CorePermissionInvitationResponse> AvailableInvitationResponses { get; }

        /// <summary>
        /// Invites an owner; whether this is allowed follows CanInvite.
        /// </summary>
        void Invite( ICorePermissionOwner permissionOwner );

        /// <summary>
        ///   Responds to the invitation of the current user with an <see cref="CorePermissionInvitationResponse"/>.
        /// </summary>
        /// <remarks>
        ///   Because the current user might be being invited as part of
        ///   a <see cref="IPersistedPermissionGroup"/>, this methods needs to be
        ///   able to invoke on the same API level as the <see cref="CoreDataObject"/>.
        ///   But while the <see cref="PermissionGroup"/> stores its permissions in
        ///   a <see cref="IPermissionCollection"/>, the <see cref="CoreDataObject"/>
        ///   uses <see cref="PermissionEntry"/> instead. Hence, this extra API surface
        ///   is needed. 
        /// </remarks>
        void RespondToInvitation( CorePermissionInvitationResponse invitationResponse );

        // As long as the direct permissions implementation isn't forked, it will keep
        // this LorleRix.DomainEntity.IPermissionCollection API surface.
        LorleRix.DomainEntity.IPermissionCollection AsPermissionCollection { get; }
    }
}
