/*
 * Checks server certificates against a hostname and their validity dates. HasValidHostname tries
 * the subject's CN first and then the subjectAltName extension. It reads that extension's DNS
 * names with a small DER parser over the raw bytes, and falls back to the platform's formatted
 * text of the extension. Each candidate name goes through HostnameMatchesSubjectName, which allows
 * at most one wildcard. GetDateValidityIssues lists date problems as trust issues, while
 * HasValidDate gives a plain yes or no. The DER helpers share one position index, passed by ref
 * and advanced as bytes are consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using VelreRa.Logging;

namespace LorleRix.Backend.Http.ServerCertificates
{
  public static class ServerCertificateValidator
  {
    private static readonly ILogger Logger = LogManager.Get("ServerCertificateValidator");
    private static readonly Regex CommonNameRegex = new Regex("CN\\s*=\\s*([^,]*)", RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.Singleline);
    /// <summary>
    /// Keeps the text after the first ':' or '=' of a formatted line, e.g. "DNS Name=example.com"
    /// gives "example.com".
    /// </summary>
    private static readonly Regex AlternativeNameRegex = new Regex("^[^:=]+[:=](.*)$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    
    public static bool HasValidHostname(X509Certificate2 x509Certificate, string hostname, bool ipAddressesAllowedInCommonName)
    {
      try
      {
        var commonName = CommonNameRegex.Match(x509Certificate.Subject).Groups[1].Value;
        // An IP address in the CN counts only when ipAddressesAllowedInCommonName is set; in every
        // other case the alternative names decide.
        if (!string.IsNullOrWhiteSpace(commonName))
          if (HostnameMatchesSubjectName(hostname, commonName))
            if (ipAddressesAllowedInCommonName || !IPAddress.TryParse(commonName, out _))
              return true;
        
        var subjectAlternativeNames = GetSubjectAlternativeNames(x509Certificate);
        return subjectAlternativeNames.Any(alternativeName => HostnameMatchesSubjectName(hostname, alternativeName));
      }
      catch (Exception exception)
      {
        // Any failure while reading the certificate is logged and treated as no match.
        Logger.Error("Failed validating hostname " + hostname + " on server certificate.", exception);
        return false;
      }
    }

    public static IEnumerable<ServerCertificateTrustIssue> GetDateValidityIssues(X509Certificate2 x509Certificate, bool certificatesWithLongerThanOneYearValidityAllowed)
    {
      // The current local time is compared with NotBefore and NotAfter, which X509Certificate2
      // reports in local time.
      var now = DateTime.Now;
      if (now > x509Certificate.NotAfter)
        yield return ServerCertificateTrustIssue.Expired;
      
      // When longer validity is not allowed, a certificate issued on or after the cutoff in the
      // code that spans more than 397 days is flagged; e.g. 398 days yields ValidityTooLong.
      if (!certificatesWithLongerThanOneYearValidityAllowed)
        if (x509Certificate.NotBefore >= new DateTime(2020, 09, 01, 0, 0, 0, DateTimeKind.Utc))
          if (x509Certificate.NotAfter.Subtract(x509Certificate.NotBefore) > TimeSpan.FromDays(397))
            yield return ServerCertificateTrustIssue.ValidityTooLong;

      if (now < x509Certificate.NotBefore)
        yield return ServerCertificateTrustIssue.NotYetValid;
    }

    /// <summary>
    /// Unlike GetDateValidityIssues, this ignores the validity-length rule; both bounds are
    /// inclusive.
    /// </summary>
    public static bool HasValidDate(X509Certificate2 x509Certificate)
    {
      var now = DateTime.Now;
      return now >= x509Certificate.NotBefore && now <= x509Certificate.NotAfter;
    }
    
    private static IEnumerable<string> GetSubjectAlternativeNames(X509Certificate2 certificate)
    {
      var extensionsEnumerator = certificate.Extensions.GetEnumerator();
      while (extensionsEnumerator.MoveNext())
      {
        var extension = extensionsEnumerator.Current;
        if (string.Equals(extension.Oid.Value, "2.5.29.17"))
        {
          if (TryParseAlternativeNamesFromRawData(extension.RawData, out var names))
            return names;
          
          if (TryParseAlternativeNamesFromDisplayName(extension, out names))
            return names;
        }
      }

      return Enumerable.Empty<string>();
    }

    /// <summary>
    /// Reads a DER SEQUENCE of GeneralNames and keeps only dNSName entries (tag 0x82). The leading
    /// byte must be 0x30 or 0x10. The outer length must cover exactly the rest of the data.
    /// </summary>
    private static bool TryParseAlternativeNamesFromRawData(byte[] rawData, out List<string> names)
    {
      names = new List<string>();
      var position = 0;

      if (!ParseNextByte(out var leadingByte, rawData, ref position))
        return false;

      switch (leadingByte)
      {
        case 0x10:
        case 0x30:
          if (!ParseNextLength(out var length, rawData, ref position))
            return false;

          if (position + length != rawData.Length)
            return false;

          while (ParseNextByte(out var part, rawData, ref position))
          {
            // Every entry must carry the high bit, and its low seven bits must be at most 8. A
            // constructed entry such as 0xA4 has low bits 0x24, so it fails the raw parse and the
            // formatted-text fallback is used.
            if ((part & 0x80) == 0)
              return false;

            if ((part & 0x7f) > 8)
              return false;

            if (part == 0x82)
            {
              if (!ParseNextStringValue(out var value, rawData, ref position))
                return false;
              
              names.Add(value);
            }
            else
            {
              if (!ParseNextLength(out var innerLength, rawData, ref position))
                return false;
              // Non-DNS entries are skipped by their length; if this moves the position past the
              // end, the loop simply stops and the parse succeeds.
              position += innerLength;
            }
          }

          return true;

        default:
          return false;
      }
    }

    /// <summary>
    /// Splits the platform's formatted extension text on CRLF and commas and keeps the text after
    /// the first ':' or '=' of each piece. It fails only on empty text, so names of any kind, not
    /// just DNS names, may be returned.
    /// </summary>
    private static bool TryParseAlternativeNamesFromDisplayName(X509Extension extension, out List<string> names)
    {
      names = new List<string>();
      var data = new AsnEncodedData(extension.Oid, extension.RawData);
      var formattedData = data.Format(true);
      if (string.IsNullOrEmpty(formattedData))
        return false;

      foreach (var line in formattedData.Split(new[] {"\r\n", ","}, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()))
      {
        var match = AlternativeNameRegex.Match(line);
        if (match.Success)
          names.Add(match.Groups[1].Value);
      }
      
      return true;
    }

    public static bool HostnameMatchesSubjectName(string hostname, string subjectName)
    {
      var index = subjectName.IndexOf('*');
      if (index == -1) // there is no expression
        return string.Compare(hostname, subjectName, StringComparison.OrdinalIgnoreCase) == 0;

      if (index != subjectName.Length - 1 && subjectName[index + 1] != '.') // there is a potential expression followed by something else instead of a dot
        return false;

      if (subjectName.IndexOf('*', index + 1) != -1) // there is a second expressison
        return false;

      var endPart = subjectName.Substring(index + 1);
      var hostnameStart = hostname.Length - endPart.Length;
      if (hostnameStart <= 0) // hostname must be longer than the static part of subject name - also accounts for a potential leading dot
        return false;

      if (string.Compare(hostname, hostnameStart, endPart, 0, endPart.Length, StringComparison.OrdinalIgnoreCase) != 0) // end part doesn't match
        return false;

      if (index == 0) // potential expression at start
      {
        var firstDotIndex = hostname.IndexOf('.');
        return firstDotIndex == -1 || firstDotIndex >= hostname.Length - endPart.Length;
      }
      else // there is a non wildcard beginning
      {
        // The fixed start and the fixed end may not overlap in the hostname; e.g.
        // "api*.example.com" matches "api2.example.com" but not "ap.example.com", where
        // hostnameStart 2 is less than 3.
        var startPart = subjectName.Substring(0, index);
        // For a partial wildcard such as "api*.example.com", the hostname has to start with "api",
        // and the part covered by the wildcard may not contain a dot.
        return hostnameStart >= startPart.Length
               && string.Compare(hostname, 0, startPart, 0, startPart.Length, StringComparison.OrdinalIgnoreCase) == 0
               && hostname.IndexOf('.', startPart.Length, hostnameStart - startPart.Length) == -1;
      }
    }
    
    private static bool ParseNextByte(out byte value, byte[] data, ref int position)
    {
      if (position >= data.Length)
      {
        value = 0;
        return false;
      }

      value = data[position++];
      return true;
    }

    /// <summary>
    /// Reads a DER length. In the short form it is the byte itself. In the long form the low seven
    /// bits count the big-endian bytes that follow, e.g. 0x82 0x01 0x2C gives 300.
    /// </summary>
    private static bool ParseNextLength(out int length, byte[] data, ref int position)
    {
      length = 0;

      if (!ParseNextByte(out var lengthByte, data, ref position))
        return false;

      if ((lengthByte & 0x80) > 0)
      {
        var lengthSize = lengthByte & 127;

        for (var i = 0; i < lengthSize; i++)
        {
          length = length << 8;
          if (!ParseNextByte(out var nextByte, data, ref position))
            return false;
          length = length | nextByte;
        }
      }
      else
      {
        length = lengthByte;
      }

      return true;
    }

    /// <summary>
    /// Reads a length and then that many bytes as ASCII, moving the position past them; a length
    /// that reaches past the data fails.
    /// </summary>
    private static bool ParseNextStringValue(out string value, byte[] data, ref int position)
    {
      value = null;
      var lengthByteIndex = position;

      if (!ParseNextLength(out var nextLength, data, ref position))
        return false;

      if (position + nextLength > data.Length)
        return false;

      value = System.Text.Encoding.ASCII.GetString(data, lengthByteIndex + 1, nextLength);
      position += nextLength;
      return true;
    }
  }
}
