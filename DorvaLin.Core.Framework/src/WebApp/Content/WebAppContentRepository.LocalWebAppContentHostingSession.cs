using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Storage.Files.WebApp;

namespace DorvaLin.Core.Framework.WebApp.Content
{
    partial class WebAppContentRepository
    {
        private partial class LocalWebAppContentHostingSession
        {
            /// <summary>
            /// Serves each file of the API package at its own path, wherever a web app page asks for it
            /// (a global route matches the end of the request path). The file listing is read once per
            /// package hash and kept in the shared cache.
            /// </summary>
            private async Task RegisterApiRequestHandlersAsync(IWebAppPackage apiPackage, VelreRa.Caching.SingleValueCache<LocalWebAppApiPackageContents> apiPackageContentsCache)
            {
                _apiPackage = apiPackage;

                var hash = await apiPackage.GetHashAsync();
                var contents = apiPackageContentsCache.IsSet ? apiPackageContentsCache.Value : null;
                if (contents == null || contents.Hash != hash)
                {
                    contents = new LocalWebAppApiPackageContents(hash, await apiPackage.GetFilesAsync());
                    apiPackageContentsCache.Value = contents;
                }

                var apiPackageRequestHandler = new ZipFolderWebRequestHandler(apiPackage.GetStreamAsync, false);
                _apiFilePaths = contents.FilePaths;
                foreach (var apiFilePath in _apiFilePaths)
                {
                    _hostingSession.RegisterHandler("*", apiFilePath, WebDynamicRouteType.Global, GetApiPackageRequestHandler(apiPackageRequestHandler, apiFilePath));
                }
            }
        }
    }
}
