using System;
using LorleRix.Backend.Http;

namespace LorleRix.Backend.Rest.Attributes
{
    /// <summary>
    /// Several flags may sit on one class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class QueryFlagAttribute : Attribute
    {
        public QueryFlag QueryFlag { get; private set; }

        /// <summary>
        ///     Adds a flag to an HTTP call.
        /// </summary>
        /// <param name="flag">The flag.</param>
        public QueryFlagAttribute(string flag)
        {
            // Built with an empty condition name.
            QueryFlag = new QueryFlag(flag, "");
        }

        /// <summary>
        ///     Adds a flag to an HTTP call.
        ///     If it belongs to an instance it evaluates the condition to see if it should be included.
        /// </summary>
        /// <param name="flag">The flag.</param>
        /// <param name="conditionPropertyName">The condition (properyname).</param>
        /// <example>
        ///     <code>
        /// [QueryFlag("country-specific", "ComplainerIsCountrySpecific")]
        /// public class MyTypedCall : RestCall { … }
        /// </code>
        /// </example>
        public QueryFlagAttribute(string flag, string conditionPropertyName)
        {
            // The condition is named by a string, so renaming the property does not update this
            // reference.
            QueryFlag = new QueryFlag(flag, conditionPropertyName);
        }
    }
}
