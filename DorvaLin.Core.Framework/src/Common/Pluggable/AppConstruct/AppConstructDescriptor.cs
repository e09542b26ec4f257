/*
 * Pairs a class type with the app-construct attribute found on it. TryGetId succeeds only when
 * that attribute is an AppConstructWithIdAttribute whose Id is non-empty.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Pluggable.AppConstruct
{
    internal class AppConstructDescriptor
    {
        public Type Type { get; }
        internal AppConstructAttribute Attribute { get; }

        public AppConstructDescriptor(Type type, AppConstructAttribute attribute)
        {
            Type = type;
            Attribute = attribute;
        }

        public bool TryGetId(out string id)
        {
            var appConstructAttribute = Attribute as AppConstructWithIdAttribute;
            // For any other attribute type the cast yields null, so id becomes null and the method
            // returns false.
            id = appConstructAttribute?.Id;

            return !string.IsNullOrEmpty(id);
        }
    }
}
