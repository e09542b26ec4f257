/*
 * Fetches a stored email by gguid from the file path, asking for multipart/alternative content and
 * reading the answer as a BinaryResponse.
 */
using LorleRix.DomainEntity;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    ///     Rest Call um Standard-eMail vom XrmServer abzurufen.
    /// </summary>
    [RestPath("type/EMAILSTORE/{Gguid}/file")]
    [QueryParameter("include-attachments", "{IncludeAttachments}")]
    [HttpHeader("Accept", "multipart/alternative")]
    public class GetEmailRestCall : XrmRestCall<BinaryResponse>
    {
        public GUID Gguid { get; }
        public string IncludeAttachments { get; }

        public GetEmailRestCall(GUID emailGguid, bool excludeAttachments)
        {
            Gguid = emailGguid;           
            // The flag is inverted here: excluding attachments sets include-attachments to
            // "false", and keeping them leaves the property null.
            IncludeAttachments = excludeAttachments ? "false" : null;
        }
    }
}
