/*
 * Serves a request path out of an abstract folder tree. HandleAsync copies and normalizes the path
 * segments, walks every segment but the last as a subfolder, and tries the last one as a file. If
 * no file is found there, it treats that last segment as a folder and serves the folder's index
 * file. Subclasses supply folder navigation, existence checks and file lookup; a null result from
 * GetFileContentAsync means the file is not present. Successful responses carry the CORS flag
 * given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Handler
{
    public abstract class FolderWebRequestHandlerBase : IWebRequestHandler
    {
        /// <summary>
        /// Tried in this order when a request resolves to a folder, so "index.html" wins over
        /// "index.htm" if both exist.
        /// </summary>
        protected static readonly string[] IndexFilenames = new[] { "index.html", "index.htm" };

        public abstract Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath);
    }

    public abstract class FolderWebRequestHandlerBase<TFolder> : FolderWebRequestHandlerBase
    {
        private readonly TFolder _rootFolder;
        private readonly bool _allowCors;

        protected FolderWebRequestHandlerBase(TFolder rootFolder, bool allowCors)
        {
            _rootFolder = rootFolder;
            _allowCors = allowCors;
        }

        public override async Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
        {
            // Copied into a list so that normalization can remove entries without touching
            // relevantPath.
            var pathSegments = relevantPath.ToList();
            NormalizePathSegments(pathSegments);

            var folder = _rootFolder;
            string filename = null;

            // An empty path skips file lookup and serves the root folder's index file.
            if (pathSegments.Any())
            {
                // Intermediate folders are only navigated, not checked for existence; a missing
                // one surfaces later as null content or a failed FolderExistsAsync.
                for (var i = 0; i < pathSegments.Count - 1; ++i)
                {
                    folder = GetSubFolder(folder, pathSegments[i]);
                }

                filename = pathSegments[pathSegments.Count - 1];

                var fileContent = await GetFileContentAsync(folder, filename);
                if (fileContent != null)
                {
                    return WebResponse.CreateSuccess(fileContent, _allowCors);
                }

                // The last segment was not a file, so it is retried as a folder; for example
                // "docs/guide" becomes folder docs/guide and is served through its index file.
                folder = GetSubFolder(folder, filename);

                filename = null;
            }

            Task<bool> folderExistsTask = FolderExistsAsync(folder);
            if (await folderExistsTask)
            {
                return await GetIndexFileContentAsync(folder);
            }
            else
            {
                return WebResponse.CreateNotFound();
            }
        }

        /// <summary>
        /// Removes each ".." together with the segment before it, e.g. [a, b, .., c] becomes [a,
        /// c]; a leading ".." has no predecessor and is dropped alone, e.g. [.., x] becomes [x].
        /// After a pair is removed, index steps back so the segment that followed ".." is examined
        /// next, which also handles consecutive "..".
        /// </summary>
        private void NormalizePathSegments(List<string> pathSegments)
        {
            var index = 0;
            while (index < pathSegments.Count)
            {
                if (string.Equals(pathSegments[index], ".."))
                {
                    pathSegments.RemoveAt(index);
                    if (index > 0)
                    {
                        pathSegments.RemoveAt(index - 1);
                        index--;
                    }
                }
                else
                {
                    index++;
                }
            }
        }

        /// <summary>
        /// Returns the first index file with non-null content, or Not Found if none exists.
        /// </summary>
        private async Task<IWebResponse> GetIndexFileContentAsync(TFolder folder)
        {
            foreach (var filename in IndexFilenames)
            {
                var fileContent = await GetFileContentAsync(folder, filename);
                if (fileContent != null)
                {
                    return WebResponse.CreateSuccess(fileContent, _allowCors);
                }
            }

            return WebResponse.CreateNotFound();
        }

        /// <summary>
        /// Called without any existence check, so it must accept names of folders that may not
        /// exist.
        /// </summary>
        protected abstract TFolder GetSubFolder(TFolder folder, string subFolderName);

        protected abstract Task<bool> FolderExistsAsync(TFolder folder);
        
        /// <summary>
        /// A null result is treated by HandleAsync as "file not present".
        /// </summary>
        protected abstract Task<IWebResponseContent> GetFileContentAsync(TFolder folder, string filename);
    }
}
