using System;
using System.Linq;
using System.Reflection;
using VelreRa.Attributes;

namespace VelreRa.Rest
{
    public static class RestCallAttributeExtensions
    {
        /// <summary>
        /// The call's attribute of type T, its own before its bases'; null when there is none.
        /// </summary>
        public static T GetAttribute<T>(this RestCallBase restCall) where T : Attribute
        {
            return restCall.GetType().GetCustomAttributes<T>(true).FirstOrDefault();
        }

        /// <summary>
        /// The trimmed value of the nearest T with its placeholders filled; null when there is none.
        /// </summary>
        public static string GetStringAttribute<T>(this RestCallBase restCall) where T : StringAttribute
        {
            return restCall.Substitute(restCall.GetAttribute<T>()?.Value?.Trim());
        }
    }
}
