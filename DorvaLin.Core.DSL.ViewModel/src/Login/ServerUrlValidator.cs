namespace DorvaLin.Core.DSL.ViewModel.Login
{
    using System;
    using System.Text.RegularExpressions;

    public static class ServerUrlValidator
    {
        public static bool IsServerUrlValid(string server)
        {
            return !string.IsNullOrWhiteSpace(server) && IsValidUrl(server);
        }

        private static bool IsValidUrl(string server)
        {
            // The field must hold only the host, so any scheme prefix makes it invalid.
            if (server.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || server.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Despite its name, the flag is true only when the whole string consists of digits and
            // dots.
            var startsWithDigit = Regex.IsMatch(server, "^[0-9.]+$");

            return startsWithDigit ? IsValidIpAddress(server) : Regex.IsMatch(server, "^[a-zA-Z0-9-.]+$");
        }

        private static bool IsValidIpAddress(string server)
        {
            try
            {
                return Regex.IsMatch(server, @"^([0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3})$");
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
