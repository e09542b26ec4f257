/*
 * Maps a fixed set of status codes to their reason phrases. WebResponse.GetStatus joins the code
 * and the phrase, so NotFound gives "404 Not Found"; a code missing from this table falls back to
 * the bare number.
 */
using System.Collections.Generic;
using System.Net;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response
{
    public partial class WebResponse
    {
        private static readonly IDictionary<HttpStatusCode, string> StatusTexts = new Dictionary<HttpStatusCode, string>
        {
            [HttpStatusCode.OK] = "OK",
            [HttpStatusCode.NoContent] = "No Content",
            [HttpStatusCode.BadRequest] = "Bad Request",
            [HttpStatusCode.Unauthorized] = "Unauthorized",
            [HttpStatusCode.Forbidden] = "Forbidden",
            [HttpStatusCode.NotFound] = "Not Found",
            [HttpStatusCode.MethodNotAllowed] = "Method Not Allowed",
            [HttpStatusCode.InternalServerError] = "Internal Server Error",
            [HttpStatusCode.NotImplemented] = "Not Implemented"
        };
    }
}
