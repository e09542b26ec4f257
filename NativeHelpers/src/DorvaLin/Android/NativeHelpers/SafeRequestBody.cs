using Square.OkHttp;
using Square.OkIO;

namespace DorvaLin.Android.NativeHelpers
{
    /// <summary>
    /// The native helpers' OkHttp request body: each write takes a fresh source from CreateSource, so a body that
    /// OkHttp writes again (a retry or a followed redirect) is sent whole each time. The source is left open; the
    /// subclass closes what it reads from.
    /// </summary>
    public abstract class SafeRequestBody : RequestBody
    {
        protected abstract ISource CreateSource();

        public override void WriteTo(IBufferedSink sink)
        {
            sink.WriteAll(CreateSource());
        }
    }
}
