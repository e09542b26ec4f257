/*
 * Sends a session ticket in an Authorization header with the "Ticket" scheme; the constructor
 * scrambles and Base64-encodes the ticket once, and Apply reuses that result.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace LorleRix.Backend.Http.Authentication
{
    public class SessionTicketAuthentication : IHttpAuthentication
    {
        private readonly string _encodedTicket;

        public SessionTicketAuthentication(string sessionTicket)
        {
            _encodedTicket = EncodeSessionTicket(sessionTicket);
        }

        public void Apply(HttpRequestMessage request, HttpClientHandler clientHandler)
        {
            if (!string.IsNullOrEmpty(_encodedTicket))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Ticket", _encodedTicket);
            }
        }

        private static string EncodeSessionTicket(string sessionTicket)
        {
            // A null or empty ticket yields empty text, so Apply then sends no header.
            if (string.IsNullOrEmpty(sessionTicket))
            {
                return string.Empty;
            }

            const string salt = "SESSIONTICKET";

            // Latin-1 gives one byte per character, so the scrambled bytes have the same count as
            // the ticket's characters.
            var latin1 = Encoding.GetEncoding("ISO-8859-1");

            var saltBytes = latin1.GetBytes(salt);
            var sessionTicketBytes = latin1.GetBytes(sessionTicket);

            var ret = new byte[sessionTicketBytes.Length];
            for (var i = 0; i < sessionTicketBytes.Length; i++)
            {
                // XORs each byte with the bitwise complement of a salt byte, starting at the
                // salt's second byte and wrapping, so with 13 salt bytes i=0 uses index 1 and i=12
                // uses index 0.
                ret[i] = (byte) (sessionTicketBytes[i] ^ ~saltBytes[(i + 1) % saltBytes.Length]);
            }

            return Convert.ToBase64String(ret);
        }
    }
}
