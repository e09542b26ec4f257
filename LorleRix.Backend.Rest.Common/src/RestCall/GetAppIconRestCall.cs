/*
 * Requests an app icon as a raw stream, passing the app id, width and height as query parameters.
 */
using System.IO;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("apps/icon")]
    [QueryParameter("app", "{AppId}")]
    [QueryParameter("w", "{Width}")]
    [QueryParameter("h", "{Height}")]
    public class GetAppIconRestCall : XrmRestCall<Stream>
    {
        /// <summary>
        /// The private properties have the same names as the query parameter placeholders and are
        /// set only in the constructor.
        /// </summary>
        private string AppId { get; }
        private int Width { get; }
        private int Height { get; }

        public GetAppIconRestCall(string appId, int width, int height)
        {
            AppId = appId;
            Width = width;
            Height = height;
        }
    }
}
