namespace DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing
{
    /// <summary>
    /// Matching scope of a dynamically registered handler, from narrowest to widest.
    /// </summary>
    public enum WebDynamicRouteType
    {
        /// <summary>
        /// Match exact path
        /// </summary>
        ExactPath,

        /// <summary>
        /// Match path and subpaths
        /// </summary>
        ExactAndSubPaths,

        /// <summary>
        /// Match all paths
        /// </summary>
        Global
    }
}
