/*
 * Holds the session state, made up of the current user, server version, general and additional
 * settings, and a per-type configuration lookup. ObjectTypes is backed by a dictionary keyed by
 * type name. Reset clears all of this state.
 */
using System;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Session.Configuration
{
    public class BackendSessionConfiguration : IBackendSessionConfiguration
    {
        /// <summary>
        /// The dictionary is kept for the life of the object and rebuilt in place by the setter.
        /// </summary>
        private readonly IDictionary<ObjectTypeName, BackendObjectTypeConfiguration> _objectTypeDict = new Dictionary<ObjectTypeName, BackendObjectTypeConfiguration>();

        public CurrentUserObject CurrentUser { get; set; }
        public ServerVersionInformation ServerVersion { get; set; }
        public GeneralSettingsObject GeneralSettings { get; set; }
        public BackendAdditionalSettings AdditionalSettings { get; set; }

        public IEnumerable<BackendObjectTypeConfiguration> ObjectTypes
        {
            get { return _objectTypeDict.Values; }
            set
            {
                // The set replaces the entries rather than merging them. When a type name appears
                // twice, the later entry wins, and a null value throws at the foreach after the
                // old entries are gone.
                _objectTypeDict.Clear();
                foreach (BackendObjectTypeConfiguration config in value)
                {
                    _objectTypeDict[config.ObjectTypeName] = config;
                }

                // Raised only after the whole dictionary is rebuilt, so handlers see the complete
                // new set.
                ObjectTypesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ObjectTypesChanged;

        public bool TryGetObjectType(ObjectTypeName objectTypeName, out BackendObjectTypeConfiguration objectType)
        {
            return _objectTypeDict.TryGetValue(objectTypeName, out objectType);
        }

        /// <summary>
        /// Unlike the ObjectTypes setter, clearing here raises no ObjectTypesChanged event.
        /// </summary>
        public void Reset()
        {
            CurrentUser = null;
            ServerVersion = null;
            GeneralSettings = null;
            AdditionalSettings = null;
            _objectTypeDict.Clear();
        }
    }
}
