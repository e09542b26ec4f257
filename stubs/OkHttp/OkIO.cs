// Stand-in for Square's Okio (Xamarin binding Square.OkIO), replaced here: a source over a .NET stream, and the buffered
// sink a request body is written to.
using System;
using System.IO;

namespace Square.OkIO
{
    // A stream of bytes to read from.
    public interface ISource : IDisposable
    {
    }

    // A sink that request bodies are written to.
    public interface IBufferedSink : IDisposable
    {
        // Reads the source to its end into this sink; the number of bytes read.
        long WriteAll(ISource source);
    }

    public static class OkIO
    {
        // A source reading from the stream; closing the source closes the stream.
        public static ISource Source(Stream input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input), "in == null");
            }
            return new StreamSource(input);
        }
    }

    internal sealed class StreamSource : ISource
    {
        public StreamSource(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }

        public void Dispose() => Stream.Dispose();
    }

    // A sink writing through to a .NET stream (the request's network stream).
    internal sealed class StreamSink : IBufferedSink
    {
        readonly Stream _output;

        public StreamSink(Stream output)
        {
            _output = output;
        }

        public long WriteAll(ISource source)
        {
            if (!(source is StreamSource streamSource))
            {
                throw new ArgumentException("source == null or not readable", nameof(source));
            }
            var buffer = new byte[8192];
            long total = 0;
            int read;
            while ((read = streamSource.Stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                _output.Write(buffer, 0, read);
                total += read;
            }
            return total;
        }

        public void Dispose() => _output.Flush();
    }
}
