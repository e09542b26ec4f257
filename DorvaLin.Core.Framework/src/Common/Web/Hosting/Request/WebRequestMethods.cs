/*
 * String constants for HTTP method names, plus All as an asterisk.
 */
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Request
{
    public static class WebRequestMethods
    {
        public const string All = "*";

        public const string Get = "GET";
        public const string Head = "HEAD";
        public const string Post = "POST";
        public const string Put = "PUT";
        public const string Delete = "DELETE";
    }
}
