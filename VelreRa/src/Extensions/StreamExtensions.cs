using System.IO;
using System.Text;

namespace VelreRa.Extensions
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the rest of the stream as text (UTF-8 unless the stream starts with a byte order
        /// mark) and disposes the stream.
        /// </summary>
        public static string AsString(this Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
