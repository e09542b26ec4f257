using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.CrossApplication
{
    /// <summary>
    /// The older shell's one configuration for every product: e-mail distribution lists are
    /// created and edited only with their feature switches; no type is read-only.
    /// </summary>
    public class ObjectTypeNameConfiguration : IObjectTypeNameConfiguration
    {
        public ObjectTypeNameConfiguration(IFeatureSet featureSet)
        {
            CreatableTypeFeatures = new Dictionary<ObjectTypeName, Func<IFeature>>
            {
                { ObjectTypeNames.EmailDistributionList, () => featureSet.DistributionListCreation }
            };

            EditableTypeFeatures = new Dictionary<ObjectTypeName, Func<IFeature>>
            {
                { ObjectTypeNames.EmailDistributionList, () => featureSet.DistributionListEditing }
            };
        }

        public IReadOnlyDictionary<ObjectTypeName, Func<IFeature>> CreatableTypeFeatures { get; }

        public IReadOnlyDictionary<ObjectTypeName, Func<IFeature>> EditableTypeFeatures { get; }

        public ISet<ObjectTypeName> ReadOnlyObjectTypeNames { get; } = new HashSet<ObjectTypeName>();
    }
}
