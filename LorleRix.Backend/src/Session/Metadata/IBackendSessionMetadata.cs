/*
 * Settable per-session store holding the current user, users, groups, resources, server version,
 * settings and object type metadata, with an event raised for object type changes.
 */
using System;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Session.Metadata
{
	public interface IBackendSessionMetadata
	{
		CurrentUserObject CurrentUser { get; set; }
		IReadOnlyList<UserObject> Users { get; set; }
		IReadOnlyList<GroupObject> Groups { get; set; }
		IReadOnlyList<ResourceObject> Resources { get; set; }
		ServerVersionInformation ServerVersion { get; set; }
		GeneralSettingsObject GeneralSettings { get; set; }
		BackendAdditionalSettings AdditionalSettings { get; set; }
		IEnumerable<BackendObjectTypeMetadata> ObjectTypes { get; set; }
		/// <summary>
		/// Looks up one object type's metadata by name; the returned bool tells whether an entry
		/// was found.
		/// </summary>
		bool TryGetObjectType(ObjectTypeName objectTypeName, out BackendObjectTypeMetadata objectType);
		event EventHandler ObjectTypesChanged;
	}
}
