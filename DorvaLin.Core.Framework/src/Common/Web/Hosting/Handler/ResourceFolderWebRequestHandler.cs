/*
 * Maps web paths onto manifest resources embedded in an assembly. Folders are dot-separated
 * namespace strings that start from the empty root. The resource-name prefix comes from the
 * assembly name or a type's namespace, plus an optional base folder whose slashes are turned into
 * dots. A file request builds "folder/filename", turns it into a full resource name, picks a MIME
 * type from the extension and hands both to ResourceWebResponseContent.Create with the optional
 * cache duration. A folder exists when some manifest resource name starts with its full namespace,
 * compared case-insensitively.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Handler
{
    public class ResourceFolderWebRequestHandler : FolderWebRequestHandlerBase<string>
    {
        private const char NAMESPACE_SEPARATOR = '.';
        private const char FILE_SEPARATOR = '/';

        private readonly Assembly _assembly;
        private readonly TimeSpan? _cacheDuration;
        private readonly string _prefix;

        /// <summary>
        /// Prefix example: assembly "App" with baseFolder "wwwroot/css" gives "App.wwwroot.css".
        /// </summary>
        public ResourceFolderWebRequestHandler(Assembly assembly, string baseFolder = null, TimeSpan? cacheDuration = null, bool allowCors = false) : base(string.Empty, allowCors)
        {
            _assembly = assembly;
            _prefix = Combine(assembly.GetName().Name, baseFolder?.Replace(FILE_SEPARATOR, NAMESPACE_SEPARATOR), NAMESPACE_SEPARATOR);
            _cacheDuration = cacheDuration;
        }

        /// <summary>
        /// Uses the type's namespace rather than the assembly name, e.g. namespace "App.Web" with
        /// baseFolder "static" gives "App.Web.static".
        /// </summary>
        public ResourceFolderWebRequestHandler(Type baseType, string baseFolder = null, TimeSpan? cacheDuration = null, bool allowCors = false) : base(string.Empty, allowCors)
        {
            _assembly = baseType.GetTypeInfo().Assembly;
            _prefix = Combine(baseType.Namespace, baseFolder?.Replace(FILE_SEPARATOR, NAMESPACE_SEPARATOR), NAMESPACE_SEPARATOR);
            _cacheDuration = cacheDuration;
        }

        /// <summary>
        /// Null or empty parts are skipped, so the result never gets a stray leading or trailing
        /// separator; when both parts are empty, the result is an empty string.
        /// </summary>
        private string Combine(string first, string second, char separator)
        {
            var firstIsEmpty = string.IsNullOrEmpty(first);
            var secondIsEmpty = string.IsNullOrEmpty(second);
            if (firstIsEmpty && secondIsEmpty)
            {
                return string.Empty;
            }
            else if (firstIsEmpty)
            {
                return second;
            }
            else if (secondIsEmpty)
            {
                return first;
            }
            else
            {
                return $"{first}{separator}{second}";
            }
        }

        /// <summary>
        /// For example, "" and "css" give "css", and "css" and "img" give "css.img".
        /// </summary>
        protected override string GetSubFolder(string folder, string subFolderName)
        {
            return Combine(folder, subFolderName, NAMESPACE_SEPARATOR);
        }

        protected override Task<bool> FolderExistsAsync(string folder)
        {
            var resourceNamespace = GetFullResourceNamespace(folder);
            // This is a plain string-prefix test over all manifest resource names.
            return Task.FromResult(_assembly.GetManifestResourceNames().Any(resourceName => resourceName.StartsWith(resourceNamespace, StringComparison.OrdinalIgnoreCase)));
        }

        protected override Task<IWebResponseContent> GetFileContentAsync(string folder, string filename)
        {
            // With the empty root folder, this yields a leading slash, e.g. "/index.html", which
            // GetFullResourceName strips.
            var combinedPath = $"{folder}{FILE_SEPARATOR}{filename}";
            var resourceName = GetFullResourceName(combinedPath);

            var extension = Path.GetExtension(combinedPath);
            // The extension includes its dot, which Substring(1) removes before lookup; a missing
            // or unknown extension falls back to application/octet-stream.
            if (string.IsNullOrEmpty(extension) || !MimeTypes.TryGetMimeTypeForExtension(extension.Substring(1), out var mimeType))
            {
                mimeType = "application/octet-stream";
            }

            return Task.FromResult((IWebResponseContent) ResourceWebResponseContent.Create(_assembly, resourceName, new ContentType(mimeType, null), _cacheDuration));
        }

        private string GetFullResourceNamespace(string folder) => Combine(_prefix, folder, NAMESPACE_SEPARATOR);

        /// <summary>
        /// A leading slash occurs when the folder is the empty root and is removed. Otherwise
        /// slashes become dots, e.g. prefix "App.wwwroot" with "css/site.css" gives
        /// "App.wwwroot.css.site.css".
        /// </summary>
        private string GetFullResourceName(string file)
        {
            string resourceNameWithoutUnderscoreEscape;
            if (file.StartsWith(FILE_SEPARATOR.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                resourceNameWithoutUnderscoreEscape = Combine(_prefix, file.Substring(1), NAMESPACE_SEPARATOR);
            }
            else
            {
                resourceNameWithoutUnderscoreEscape = Combine(_prefix, file.Replace(FILE_SEPARATOR, NAMESPACE_SEPARATOR), NAMESPACE_SEPARATOR);
            }
            // Every "~" in the final name is replaced with "_".
            return resourceNameWithoutUnderscoreEscape.Replace('~', '_');
        }
    }
}
