/*
 * Base for calls that download a response body into a caller-supplied file. The request is pointed
 * at that file and gets a three-minute timeout. The response entity is then set to that same file
 * rather than to parsed content.
 */
using System.Threading.Tasks;
using VelreRa.Http;
using VelreRa.Rest;
using VelreRa.Storage;

namespace LorleRix.Backend.Rest.Common.RestCall.Base
{
    public abstract class XrmFileRestCall : XrmRestCall<ICrossPlatformFile>
    {
        protected XrmFileRestCall(ICrossPlatformFile outputFile)
        {
            OutputFile = outputFile;
        }

        private ICrossPlatformFile OutputFile { get; }

        protected override HttpRequest CreateRequest()
        {
            HttpRequest httpRequest = base.CreateRequest();
            httpRequest.OutputFile = OutputFile;
            httpRequest.Timeout = System.TimeSpan.FromMinutes(3);

            return httpRequest;
        }

        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<ICrossPlatformFile> restResponse)
        {
            restResponse.Entity = OutputFile;

            return Task.FromResult(0);
        }
    }
}
