/*
 * Holds a MIME type and an optional charset as an immutable pair, where null or empty counts as
 * not valid.
 */
namespace VelreRa.Storage
{
public readonly struct ContentType
{
    public string MimeType { get; }
    public bool MimeTypeValid => !string.IsNullOrEmpty(MimeType);

    public string Charset { get; }
    public bool CharsetValid => !string.IsNullOrEmpty(Charset);

    public ContentType(string mimeType, string charset = null)
    {
        MimeType = mimeType;
        Charset = charset;
    }
}
}
