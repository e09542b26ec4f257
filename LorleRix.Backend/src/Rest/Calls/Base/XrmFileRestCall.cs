/*
 * Base for v6.0 calls whose response body goes into a caller-supplied file. That file and a
 * three-minute timeout are set on each created request, and the response entity is that same file.
 */
using System;
using VelreRa.Storage;
using System.Threading.Tasks;
using LorleRix.Backend.Http;

namespace LorleRix.Backend.Rest.Calls.Base
{
    public abstract class XrmFileRestCall : XrmRestCall<ICrossPlatformFile>
    {
        private ICrossPlatformFile OutputFile { get; }

        protected XrmFileRestCall(ICrossPlatformFile outputFile)
        {
            OutputFile = outputFile;
        }

        protected override void OnHttpRequestCreated(HttpRequest httpRequest)
        {
            // The base call runs first, so these assignments overwrite anything it set.
            base.OnHttpRequestCreated(httpRequest);
            httpRequest.OutputFile = OutputFile;
            httpRequest.Timeout = TimeSpan.FromMinutes(3);
        }

        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<ICrossPlatformFile> restResponse)
        {
            restResponse.Entity = OutputFile;
            return Task.FromResult(0);
        }
    }
}
