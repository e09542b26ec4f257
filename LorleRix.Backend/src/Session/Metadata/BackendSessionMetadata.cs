/*
 * Stores the metadata of a backend session: current user, users, groups, resources, server
 * version, settings, and the object types indexed by name. Setting ObjectTypes replaces the whole
 * index and raises ObjectTypesChanged. TryGetObjectType looks types up by name, which the text
 * handlers rely on.
 */
using System;
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Settings;

namespace LorleRix.Backend.Session.Metadata
{
    public class BackendSessionMetadata : IBackendSessionMetadata
    {
        private readonly IDictionary<ObjectTypeName, BackendObjectTypeMetadata> _objectTypeDict = new Dictionary<ObjectTypeName, BackendObjectTypeMetadata>();

        public CurrentUserObject CurrentUser { get; set; }

        public IReadOnlyList<UserObject> Users { get; set; }

        public IReadOnlyList<GroupObject> Groups { get; set; }

        public IReadOnlyList<ResourceObject> Resources { get; set; }

        public ServerVersionInformation ServerVersion { get; set; }

        public GeneralSettingsObject GeneralSettings { get; set; }

        public BackendAdditionalSettings AdditionalSettings { get; set; }

        public IEnumerable<BackendObjectTypeMetadata> ObjectTypes
        {
            get => _objectTypeDict.Values;
            set
            {
                _objectTypeDict.Clear();
                foreach (var objectTypeMetadata in value)
                {
                    // A later entry with the same ObjectTypeName replaces an earlier one, so the
                    // index keeps one entry per name.
                    _objectTypeDict[objectTypeMetadata.ObjectTypeName] = objectTypeMetadata;
                }
                ObjectTypesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ObjectTypesChanged;
        
        public bool TryGetObjectType(ObjectTypeName objectTypeName, out BackendObjectTypeMetadata objectType)
            => _objectTypeDict.TryGetValue(objectTypeName, out objectType);

        public void Reset()
        {
            // Clears the object type index directly rather than through the ObjectTypes setter, so
            // ObjectTypesChanged is not raised here.
            CurrentUser = null;
            ServerVersion = null;
            GeneralSettings = null;
            AdditionalSettings = null;
            _objectTypeDict.Clear();
        }
    }
}
