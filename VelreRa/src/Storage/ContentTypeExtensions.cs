/*
 * Turns a ContentType's charset into an Encoding. It falls back to ISO-8859-1 when the charset is
 * null or empty. It also falls back, and logs the error, when Encoding.GetEncoding throws for the
 * charset name.
 */
using System;
using System.Text;
using VelreRa.Logging;
namespace VelreRa.Storage
{
public static class ContentTypeExtensions
{
    private static readonly ILogger Logger = LogManager.Get("ContentTypeExtensions");

    public static Encoding GetEncoding(this ContentType contentType)
    {
        if (contentType.CharsetValid == false)
            return Encoding.GetEncoding("iso-8859-1");
        // The comparison ignores case, so "utf-8" also returns Encoding.UTF8 directly without a
        // name lookup.
        if (contentType.Charset.Equals("UTF-8", StringComparison.OrdinalIgnoreCase))
            return Encoding.UTF8;
        else
        {
            try
            {
                return Encoding.GetEncoding(contentType.Charset);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to load encoding: " + contentType.Charset, ex);
                return Encoding.GetEncoding("iso-8859-1");
            }
        }
    }
}
}
