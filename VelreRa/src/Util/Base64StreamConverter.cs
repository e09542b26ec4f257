/*
 * Converts between streams and Base64 text in fixed-size chunks: encoding reads three bytes at a
 * time and decoding reads four characters at a time. Each full group of three bytes maps to
 * exactly four Base64 characters, so the per-chunk results join into the same text or bytes as a
 * one-shot conversion. Decoding either returns a new in-memory stream or writes into a stream the
 * caller supplies.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace VelreRa.Util
{
    public static class Base64StreamConverter
    {
        private const int BINARY_READ_CHUNK_SIZE = 3;
        private const int BASE64_READ_CHUNK_SIZE = 4;

        public static string ConvertStreamToBase64(Stream stream)
        {
            if (stream == null || stream.Length == 0)
                return string.Empty;

            var bytesAsBinary = new byte[BINARY_READ_CHUNK_SIZE];
            // The final true leaves the caller's stream open after the reader is disposed.
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                var binarySb = new StringBuilder();
                int read;
                do
                {
                    read = reader.Read(bytesAsBinary, 0, BINARY_READ_CHUNK_SIZE);
                    if (read > 0)
                    {
                        // Only a short chunk gets padding: 5 bytes encode as four characters for
                        // the first three, then three characters plus '=' for the remaining two.
                        binarySb.Append(Convert.ToBase64String(bytesAsBinary, 0, read));
                    }
                } while (read > 0);
                return binarySb.ToString();
            }
        }

        public static Stream ConvertBase64ToStream(string base64)
        {
            if (string.IsNullOrEmpty(base64)) return Stream.Null;

            var bytesInBase64 = new char[BASE64_READ_CHUNK_SIZE];
            var stringReader = new StringReader(base64);
            // The returned stream is not disposed here; the caller owns it.
            var memoryStream = new MemoryStream();

            var totalRead = 0;
            while (totalRead < base64.Length)
            {
                var readSize = stringReader.Read(bytesInBase64, 0, BASE64_READ_CHUNK_SIZE);

                if (readSize < 1) break;

                // Each four-character group decodes on its own to up to three bytes; a trailing
                // group shorter than four characters makes this call throw FormatException.
                var binaryBytes = Convert.FromBase64CharArray(bytesInBase64, 0, readSize);
                memoryStream.Write(binaryBytes, 0, binaryBytes.Length);
                totalRead += readSize;
            }

            memoryStream.Seek(0, SeekOrigin.Begin); // Must reset position for it to be readable.

            return memoryStream;
        }

        public static async Task DecodeBase64ToStreamAsync(string base64, Stream outputStream)
        {
            if (!string.IsNullOrEmpty(base64))
            {
                var bytesInBase64 = new char[BASE64_READ_CHUNK_SIZE];
                var stringReader = new StringReader(base64);

                var totalBytes = 0;
                while (totalBytes < base64.Length)
                {
                    var readBytes = await stringReader.ReadAsync(bytesInBase64, 0, BASE64_READ_CHUNK_SIZE);

                    if (readBytes < 1) break;

                    var binaryBytes = Convert.FromBase64CharArray(bytesInBase64, 0, readBytes);
                    await outputStream.WriteAsync(binaryBytes, 0, binaryBytes.Length);
                    totalBytes += readBytes;
                }
            }
        }
    }
}
