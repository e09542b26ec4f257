/*
 * Supplies GET-only mapping shortcuts on IWebHostingSession. Each pair either wraps a storage
 * folder or file in a request handler or accepts a ready handler, then registers it with a route
 * type that depends on the target. Folders match their path and everything beneath it, files match
 * their exact path, and global files use a one-segment path registered with the Global route type.
 */
using VelreRa.Storage;
using JetBrains.Annotations;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;

namespace DorvaLin.Core.Framework.Common.Web.Hosting
{
    public static class WebHostingSessionExtensions
    {
        #region --- Static Methods ---

        public static void MapFolder(
            [NotNull] this IWebHostingSession session,
            WebPath folderPath,
            ICrossPlatformFolder folder)
        {
            // The second constructor argument is fixed to false for every folder mapped through
            // this overload; callers needing another setting must build the handler themselves and
            // use the overload below.
            var requestHandler = new StorageFolderWebRequestHandler(folder, false);
            session.MapFolder(folderPath, requestHandler);
        }

        public static void MapFolder(
            [NotNull] this IWebHostingSession session,
            WebPath folderPath,
            IWebRequestHandler requestHandler)
        {
            session.RegisterHandler("GET", folderPath,
                WebDynamicRouteType.ExactAndSubPaths, requestHandler);
        }

        public static void MapFile(
            [NotNull] this IWebHostingSession session,
            WebPath filePath,
            ICrossPlatformFile file)
        {
            var requestHandler = new StaticFileWebRequestHandler(file);
            session.MapFile(filePath, requestHandler);
        }

        public static void MapFile(
            [NotNull] this IWebHostingSession session,
            WebPath filePath,
            IWebRequestHandler requestHandler)
        {
            session.RegisterHandler("GET", filePath,
                WebDynamicRouteType.ExactPath, requestHandler);
        }

        public static void MapGlobalFile(
            [NotNull] this IWebHostingSession session,
            string filename,
            ICrossPlatformFile file)
        {
            var requestHandler = new StaticFileWebRequestHandler(file);
            session.MapGlobalFile(filename, requestHandler);
        }

        public static void MapGlobalFile(
            [NotNull] this IWebHostingSession session,
            string filename,
            IWebRequestHandler requestHandler)
        {
            // The bare filename is wrapped into a one-segment WebPath because RegisterHandler
            // needs a path; where that path matches is left to the Global route type.
            var filePath = WebPath.FromPathSegments(filename);
            session.RegisterHandler("GET", filePath,
                WebDynamicRouteType.Global, requestHandler);
        }

        #endregion
    }
}
