using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.Framework.Common.Web.Hosting.Request
{
    /// <summary>
    /// Reads the request head from the stream a few bytes at a time so that no byte past the blank
    /// line ending the headers is consumed; what follows stays in the stream as the body.
    /// </summary>
    internal class WebRequestParser : IWebRequestParser
    {
        private readonly ISet<string> _methodsWithoutBody = new HashSet<string> { "GET", "HEAD", "DELETE" };
        private readonly Regex _headerLineRegex = new Regex(@"^(?<name>[\w-]+):\s*(?<value>.*)$");

        private const int BYTES_MAXLINE = 16384;
        private const int BYTES_TO_READ_INITIAL = 16;
        private const int BYTES_TO_READ_SAFE = 4;
        private const int BYTES_TO_READ_LARGE = 1024;

        private const byte BYTE_CR = 13;
        private const byte BYTE_LF = 10;

        private const string HTTP_VERSION_1_0 = "HTTP/1.0";
        private const string HTTP_VERSION_1_1 = "HTTP/1.1";

        private enum WebRequestParserState
        {
            StartLine,
            HeadersProgressive,
            HeadersComplete,
            Success
        }

        /// <summary>
        /// Each line handler returns the request built so far, the next parser state and the
        /// handler for the next line, so the loop itself never branches on the method.
        /// </summary>
        private delegate (WebRequest request, WebRequestParserState state, HandleLineMethod method) HandleLineMethod(WebRequest currentRequest, Uri baseUri, byte[] buffer, int count);

        public async Task<IWebRequest> ParseAsync(IWebRequestStream stream, Uri baseUri, CancellationToken cancellationToken)
        {
            var buffer = new byte[BYTES_MAXLINE];
            var bufferOffset = 0;

            var bytesToRead = BYTES_TO_READ_INITIAL;
            int? bytesToKeep = null;

            var state = WebRequestParserState.StartLine;
            var handleLine = (HandleLineMethod) HandleStartLine;

            WebRequest request = null;
            int read;

            while (state != WebRequestParserState.Success)
            {
                // A pending bytesToKeep overrides the normal read size so that a possible CR LF
                // split across reads is completed exactly, never read past. Once bufferOffset
                // reaches the 16384-byte buffer length this goes to zero and the request is
                // rejected as too long.
                var currentBytesToRead = Math.Min(buffer.Length - bufferOffset, bytesToKeep ?? bytesToRead);
                bytesToKeep = null;

                if (currentBytesToRead <= 0)
                {
                    throw new WebRequestParsingException("Request too long.", System.Net.HttpStatusCode.BadRequest);
                }

                read = await ReadBytesAsync(stream, buffer, bufferOffset, currentBytesToRead, cancellationToken);
                if (read == 0)
                {
                    throw new WebRequestParsingException("Client unexpectedly closed the connection.");
                }

                // A short read is accepted as is only after the start line of a GET, HEAD or DELETE,
                // when the parser asks for 1024 bytes and the client may send fewer; otherwise the
                // rest is read again until the requested count has arrived.
                while (read < currentBytesToRead && state != WebRequestParserState.HeadersComplete)
                {
                    var more = await ReadBytesAsync(stream, buffer, bufferOffset + read, currentBytesToRead - read, cancellationToken);
                    if (more == 0)
                    {
                        throw new WebRequestParsingException("Unexpected end of request.", System.Net.HttpStatusCode.BadRequest);
                    }

                    read += more;
                }

                var max = bufferOffset + read;
                // Only a bare CR LF sits in the buffer, which is the blank line that ends the
                // headers.
                if (max == 2 && IsNewLine(buffer, 0))
                {
                    state = WebRequestParserState.Success;
                    break;
                }
                else if (max >= 4 && IsNewLine(buffer, max - 4) && IsNewLine(buffer, max - 2))
                {
                    (request, _, _) = handleLine(request, baseUri, buffer, max - 4);
                    state = WebRequestParserState.Success;
                    break;
                }
                else if (max >= 4 && IsNewLine(buffer, max - 4))
                {
                    (request, state, handleLine) = handleLine(request, baseUri, buffer, max - 4);
                    buffer[0] = buffer[max - 2];
                    buffer[1] = buffer[max - 1];
                    bufferOffset = 2;
                    bytesToKeep = 2;
                }
                else if (max >= 3 && IsNewLine(buffer, max - 3))
                {
                    (request, state, handleLine) = handleLine(request, baseUri, buffer, max - 3);
                    buffer[0] = buffer[max - 1];
                    bufferOffset = 1;
                    bytesToKeep = 1;
                }
                else if (max >= 2 && IsNewLine(buffer, max - 2))
                {
                    (request, state, handleLine) = handleLine(request, baseUri, buffer, max - 2);
                    // The line ended exactly at the end of the read, so the buffer restarts empty
                    // and the next two bytes are read to detect the blank line.
                    bufferOffset = 0;
                    bytesToKeep = 2;
                }
                else if (max >= 1 && buffer[max - 1] == BYTE_CR)
                {
                    bufferOffset += read;
                    bytesToKeep = 1;
                }
                else
                {
                    bufferOffset += read;
                }

                // After the start line of a bodyless method, the whole rest of the head is read in
                // large blocks and handled at once; otherwise reads stay at 4 bytes so the body is
                // never entered.
                bytesToRead = state == WebRequestParserState.HeadersComplete ? BYTES_TO_READ_LARGE : BYTES_TO_READ_SAFE;
            }

            if (state == WebRequestParserState.Success && request != null)
            {
                // The body is left unread in the stream; the request reads it straight from the
                // stream.
                if (request.BodyLength > 0)
                {
                    request.BodyStream = stream;
                }

                return request;
            }
            else
            {
                throw new WebRequestParsingException(System.Net.HttpStatusCode.BadRequest);
            }
        }

        private async Task<int> ReadBytesAsync(IWebRequestStream stream, byte[] buffer, int bufferOffset, int bytesToRead, CancellationToken cancellationToken)
        {
            return await stream.ReadAsync(buffer, bufferOffset, bytesToRead, cancellationToken);
        }

        private (WebRequest request, WebRequestParserState state, HandleLineMethod method) HandleStartLine(WebRequest currentRequest, Uri baseUri, byte[] buffer, int count)
        {
            var line = Encoding.ASCII.GetString(buffer, 0, count);

            // Expects exactly method, target and version separated by spaces, for example "GET
            // /a.html HTTP/1.1". Repeated spaces are collapsed.
            var split = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length == 3)
            {
                var httpVersion = split[2];
                if (!httpVersion.Equals(HTTP_VERSION_1_0, StringComparison.OrdinalIgnoreCase) && !httpVersion.Equals(HTTP_VERSION_1_1, StringComparison.OrdinalIgnoreCase))
                {
                    throw new WebRequestParsingException("Unsupported HTTP version " + httpVersion, System.Net.HttpStatusCode.HttpVersionNotSupported);
                }

                var request = new WebRequest(split[0], baseUri, split[1]);
                // These methods have their headers parsed as one block by HandleHeaders; all
                // others go header by header.
                if (_methodsWithoutBody.Contains(request.Method))
                {
                    return (request, WebRequestParserState.HeadersComplete, HandleHeaders);
                }
                else
                {
                    return (request, WebRequestParserState.HeadersProgressive, HandleHeader);
                }
            }
            else
            {
                throw new WebRequestParsingException("Invalid status line \"" + line + "\"", System.Net.HttpStatusCode.BadRequest);
            }
        }

        private (WebRequest request, WebRequestParserState state, HandleLineMethod method) HandleHeader(WebRequest request, Uri baseUri, byte[] buffer, int count)
        {
            var line = Encoding.ASCII.GetString(buffer, 0, count);
            ReadHeaderLine(request, line);
            
            return (request, WebRequestParserState.HeadersProgressive, HandleHeader);
        }

        private (WebRequest request, WebRequestParserState state, HandleLineMethod method) HandleHeaders(WebRequest request, Uri baseUri, byte[] buffer, int count)
        {
            // The block may hold several header lines; each one is checked and added in turn.
            using (var stream = new MemoryStream(buffer, 0, count, false))
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            {
                while (!reader.EndOfStream)
                {
                    ReadHeaderLine(request, reader.ReadLine());
                }
            }
            
            return (request, WebRequestParserState.HeadersComplete, HandleHeaders);
        }

        private void ReadHeaderLine(WebRequest request, string headerLine)
        {
            // The name must be word characters or hyphens directly followed by a colon. Any line
            // that does not match, empty lines included, fails the request with 400.
            var match = _headerLineRegex.Match(headerLine);
            if (match.Success)
            {
                var name = match.Groups["name"].Value;
                var value = match.Groups["value"].Value;

                request.AddHeader(name, value);
            }
            else
            {
                throw new WebRequestParsingException("Invalid header line \"" + headerLine + "\"", System.Net.HttpStatusCode.BadRequest);
            }

        }

        /// <summary>
        /// The caller must guarantee that offset + 1 is inside the buffer.
        /// </summary>
        private static bool IsNewLine(byte[] buffer, int offset)
        {
            return buffer[offset] == BYTE_CR && buffer[offset + 1] == BYTE_LF;
        }
    }
}
