/*
 * Compares objects by identity, ignoring any overridden Equals, and hashes with the runtime
 * identity hash so that the same reference always gets the same bucket.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace VelreRa.Collection
{
    public class ReferenceEqualityComparer : IEqualityComparer<object>
    {
        private static ReferenceEqualityComparer _instance = null;
        public static IEqualityComparer<object> Default
        {
            get { return _instance ?? (_instance = new ReferenceEqualityComparer()); }
        }

        bool IEqualityComparer<object>.Equals(object x, object y)
        {
            // With object operands, == compares references and never calls an overloaded operator.
            return x == y; //ReferenceEquals
        }

        public int GetHashCode(object obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
