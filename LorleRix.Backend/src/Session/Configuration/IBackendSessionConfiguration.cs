/*
 * Defines the session configuration contract: mutable session settings, the set of object-type
 * configurations, lookup by type name, and a change event.
 */
using System;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Session.Configuration
{
    public interface IBackendSessionConfiguration
    {
        CurrentUserObject CurrentUser { get; set; }
        ServerVersionInformation ServerVersion { get; set; }
        GeneralSettingsObject GeneralSettings { get; set; }
        BackendAdditionalSettings AdditionalSettings { get; set; }

        IEnumerable<BackendObjectTypeConfiguration> ObjectTypes { get; set; }

        /// <summary>
        /// Returns false when no configuration is stored for the name, and the out value is then
        /// the default.
        /// </summary>
        bool TryGetObjectType(ObjectTypeName objectTypeName, out BackendObjectTypeConfiguration objectType);

        event EventHandler ObjectTypesChanged;
    }
}
