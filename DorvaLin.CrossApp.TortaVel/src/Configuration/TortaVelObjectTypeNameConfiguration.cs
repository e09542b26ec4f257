/*
 * Tells the app which object types may be created or edited, under which feature, and which are
 * read-only. Creation and editing map the same two types to separate feature-set members. Because
 * each mapping is a lambda, the feature is read when the delegate is called. ITDTASK is marked
 * read-only through an explicit cast from a string.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Feature;
using DorvaLin.CrossApp.Core.Configuration;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.TortaVel.Configuration
{
    public class TortaVelObjectTypeNameConfiguration : IObjectTypeNameConfiguration
    {
        public TortaVelObjectTypeNameConfiguration(IFeatureSet featureSet)
        {
            CreatableTypeFeatures = new Dictionary<ObjectTypeName, Func<IFeature>>
            {
                { ObjectTypeNames.EmailDistributionList, () => featureSet.DistributionListCreation },
                { ObjectTypeNames.TimeRecord, () => featureSet.TimeRecordingCreate }
            };

            EditableTypeFeatures = new Dictionary<ObjectTypeName, Func<IFeature>>
            {
                { ObjectTypeNames.EmailDistributionList, () => featureSet.DistributionListEditing },
                { ObjectTypeNames.TimeRecord, () => featureSet.TimeRecordingEdit }
            };
        }

        public IReadOnlyDictionary<ObjectTypeName, Func<IFeature>> CreatableTypeFeatures { get; }
        public IReadOnlyDictionary<ObjectTypeName, Func<IFeature>> EditableTypeFeatures { get; }

        /// <summary>
        /// Exposed as a mutable ISet backed by a HashSet, so an entry added later is seen by every
        /// holder of this instance, and adding an existing name has no effect.
        /// </summary>
        public ISet<ObjectTypeName> ReadOnlyObjectTypeNames { get; } = new HashSet<ObjectTypeName>
        {
            (ObjectTypeName)"ITDTASK"
        };
    }
}
