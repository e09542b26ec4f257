/*
 * Declares which object types may be created and which may be edited, each gated by a feature from
 * the feature set, plus a fixed set of read-only types. Both maps have the same four keys.
 * Product, Holiday and EventRegistration use the same feature for both rights.
 * EmailDistributionList uses separate creation and editing features, so one can be on without the
 * other.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.gW.Configuration
{
    public class GwObjectTypeNameConfiguration : IObjectTypeNameConfiguration
    {
        public GwObjectTypeNameConfiguration(IFeatureSet featureSet)
        {
            // The lambdas capture featureSet, so a caller sees the feature the set holds at the
            // moment it calls the lambda, not at construction.
            CreatableTypeFeatures = new Dictionary<ObjectTypeName, Func<IFeature>>
            {
                { ObjectTypeNames.Product, () => featureSet.ItdApps },
                { ObjectTypeNames.EmailDistributionList, () => featureSet.DistributionListCreation },
                { ObjectTypeNames.Holiday, () => featureSet.HolidaysEdit },
                { ObjectTypeNames.EventRegistration, () => featureSet.EventRegistrationEditing },
            };

            EditableTypeFeatures = new Dictionary<ObjectTypeName, Func<IFeature>>
            {
                { ObjectTypeNames.Product, () => featureSet.ItdApps },
                { ObjectTypeNames.EmailDistributionList, () => featureSet.DistributionListEditing },
                { ObjectTypeNames.Holiday, () => featureSet.HolidaysEdit },
                { ObjectTypeNames.EventRegistration, () => featureSet.EventRegistrationEditing },
            };
        }

        /// <summary>
        /// Maps each creatable type to a lambda that yields its gating feature.
        /// </summary>
        public IReadOnlyDictionary<ObjectTypeName, Func<IFeature>> CreatableTypeFeatures { get; }

        public IReadOnlyDictionary<ObjectTypeName, Func<IFeature>> EditableTypeFeatures { get; }

        /// <summary>
        /// Receipt and ServiceAgreement appear in neither map above.
        /// </summary>
        public ISet<ObjectTypeName> ReadOnlyObjectTypeNames { get; } = new HashSet<ObjectTypeName>(new[]
        {
            ObjectTypeNames.Receipt,
            ObjectTypeNames.ServiceAgreement,
        });
    }
}
