/*
 * Describes which object types are read-only, and maps creatable and editable object types to
 * functions that each return an IFeature.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Base.Configuration
{
    public interface IObjectTypeNameConfiguration
    {
        ISet<ObjectTypeName> ReadOnlyObjectTypeNames { get; }

        IReadOnlyDictionary<ObjectTypeName, Func<IFeature>> CreatableTypeFeatures { get; }

        IReadOnlyDictionary<ObjectTypeName, Func<IFeature>> EditableTypeFeatures { get; }
    }
}
