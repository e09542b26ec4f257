/*
 * Turns the bytes of a stream into one uppercase hex string, reading 1024-byte chunks from the
 * current position until Read returns zero.
 */
using System;
using System.IO;
using System.Text;

namespace VelreRa.Util
{
    public static class HexStringStreamConverter
    {
        public static string ConvertToHexString(Stream stream)
        {
            // Length only detects an empty stream. A non-empty stream that is already at its end
            // still gives an empty string.
            if (stream == null || stream.Length == 0)
            {
                return string.Empty;
            }

            var buffer = new byte[1024];

            // leaveOpen is true, so disposing the reader does not close the caller's stream.
            using (var br = new BinaryReader(stream, Encoding.UTF8, true))
            {
                var hexResult = new StringBuilder();

                int num;
                do
                {
                    num = br.Read(buffer, 0, buffer.Length);
                    if (num > 0)
                    {
                        hexResult.Append(BitConverter.ToString(buffer, 0, num).Replace("-", ""));
                    }

                } while (num > 0);

                return hexResult.ToString();
            }
        }
    }
}
