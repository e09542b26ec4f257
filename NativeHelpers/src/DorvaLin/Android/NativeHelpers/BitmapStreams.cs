// Stand-in for the app's native helpers (Java side): a .NET stream handed to the bitmap decoder, and the
// decoder call that reads it. Written from the callers (010 CrossImageLoader).
using System;
using System.IO;
using Android.Graphics;

namespace DorvaLin.Android.NativeHelpers
{
    /// <summary>
    /// Wraps a .NET stream for the Java bitmap decoder; disposing closes the stream only when it is owned.
    /// </summary>
    public class FastInputStream : IDisposable
    {
        private readonly bool _ownsStream;

        public FastInputStream(Stream stream, bool ownsStream)
        {
            Stream = stream;
            _ownsStream = ownsStream;
        }

        public Stream Stream { get; }

        public void Dispose()
        {
            if (_ownsStream)
            {
                Stream.Dispose();
            }
        }
    }

    public static class BitmapFactoryHelpers
    {
        /// <summary>
        /// Decodes the stream from its current position to its end, with the decoder's options.
        /// </summary>
        public static Bitmap DecodeStream(FastInputStream inputStream, BitmapFactory.Options options)
        {
            using (var buffer = new MemoryStream())
            {
                inputStream.Stream.CopyTo(buffer);
                var data = buffer.ToArray();
                return BitmapFactory.DecodeByteArray(data, 0, data.Length, options);
            }
        }
    }
}
