using System;
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Web
{
    public static class UrlUtils
    {
        /// <summary>
        /// Joins with exactly one slash: ("https://host/api/", "/docs") gives "https://host/api/docs".
        /// </summary>
        public static string AppendPathToUrl(string url, string path)
        {
            return url.TrimEnd('/') + "/" + path.TrimStart('/');
        }

        /// <summary>
        /// Appends the parameters as an escaped query, after a '?' or, when the url already has a
        /// query, after a '&amp;'.
        /// </summary>
        public static string AddParameters(this string url, IDictionary<string, string> parameters)
        {
            if (parameters.Count == 0)
            {
                return url;
            }

            var query = string.Join("&", parameters.Select(parameter =>
                Uri.EscapeDataString(parameter.Key) + "=" + Uri.EscapeDataString(parameter.Value ?? string.Empty)));
            return url + (url.Contains("?") ? "&" : "?") + query;
        }
    }
}
