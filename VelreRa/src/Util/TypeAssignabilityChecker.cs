using System;
using System.Reflection;
using VelreRa.Collection;

namespace VelreRa.Util
{
    /// <summary>
    /// Check whether a variable of Type sourceType may be assigned to a variable of Type targetType.
    /// </summary>
    public static class TypeAssignabilityChecker
    {
        private static readonly TwoLevelKeyDictionary<Type, Type, TypeAssignability> AssignableTypesCache =
            new TwoLevelKeyDictionary<Type, Type, TypeAssignability>();

        public static bool IsTypeAssignable(Type targetType, Type sourceType)
        {
            return GetTypeAssignability(targetType, sourceType) == TypeAssignability.Assignable;
        }

        public static TypeAssignability GetTypeAssignability(Type targetType, Type sourceType)
        {
            // easy
            if (targetType == sourceType)
            {
                return TypeAssignability.Assignable;
            }

            // use cache (one for the process: fields are read on several threads at once)
            lock (AssignableTypesCache)
            {
                if (AssignableTypesCache.TryGetValue(targetType, sourceType, out var cachedTypeAssignability))
                {
                    return cachedTypeAssignability;
                }
            }

            // check hierarchy where targetType is base type
            TypeAssignability typeAssignability;
            if ((targetType.GetTypeInfo().IsAssignableFrom(sourceType.GetTypeInfo())))
            {
                typeAssignability = TypeAssignability.Assignable;
            }
            // check where targetType is nullable (then sourceType may be assigned null)
            else if (sourceType.IsNullable()
                     && !targetType.IsNullable()
                     && targetType.GetTypeInfo().IsAssignableFrom(sourceType.GetNonNullableType().GetTypeInfo()))
            {
                typeAssignability = TypeAssignability.AssignableViaNullDefaulting;
            }
            else
            {
                // fail: targetType is not assignable from source type
                typeAssignability = TypeAssignability.NotAssignable;
            }

            // update cache
            lock (AssignableTypesCache)
            {
                AssignableTypesCache.Set(targetType, sourceType, typeAssignability);
            }

            return typeAssignability;
        }
    }
}
