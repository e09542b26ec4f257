/*
 * Fetches one login screen image from apps/logincustomization as a Stream, with the file name
 * passed in the filename query parameter.
 */
using System.IO;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Ruft das angegebene Logo des Loginscreens ab.
    /// </summary>
    [RestPath("apps/logincustomization")]
    [QueryParameter("filename", "{FileName}")]
    public class GetLoginScreenImageRestCall : XrmRestCall<Stream>
    {
        private string FileName { get; }

        public GetLoginScreenImageRestCall(string fileName)
        {
            FileName = fileName;
        }
    }
}
