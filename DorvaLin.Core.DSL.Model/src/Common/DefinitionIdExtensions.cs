using System;
using VelreRa.Extensions;

namespace DorvaLin.Core.DSL.Model.Common
{
    /// <summary>
    /// DSL elements specify id either directly or by name attribute. Some element types have a parent element
    /// (e.g. PropertyDefinition). This class encapsulates common helpers to determine the full id.
    /// </summary>
    public static class DefinitionIdExtensions
    {
        /// <summary>
        /// Builds a full id by joining the app id and the simple id with "." as the delimiter,
        /// through ConcatWithDelimiter.
        /// </summary>
        public static string AppendId(this string appId, string simpleId) => appId.ConcatWithDelimiter(simpleId, ".");

        /// <summary>
        /// Returns true if the app-id belongs to a model app shipped with the DroidClient 
        /// </summary>
        public static bool IsInternalAppId(this string appId) => !string.IsNullOrEmpty(appId) && appId.StartsWith("dorvalin.", StringComparison.OrdinalIgnoreCase);        
    }
}
