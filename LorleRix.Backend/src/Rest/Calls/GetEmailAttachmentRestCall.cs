/*
 * Downloads one attachment of a stored email, chosen by the email gguid and the attachment id in
 * the path. The base class is given the output file, presumably where the content is written.
 */
using VelreRa.Storage;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    ///     Lädt ein Attachment einer E-Mail.
    /// </summary>
    [RestPath("type/emailstore/{Gguid}/attachment/{Id}")]
    public class GetEmailAttachmentRestCall : XrmFileRestCall
    {
        public GUID Gguid { get; }
        public string Id { get; }

        /// <summary>
        /// The caller owns outputFile and passes it straight to XrmFileRestCall.
        /// </summary>
        public GetEmailAttachmentRestCall(GUID gguid, string id, ICrossPlatformFile outputFile) : base(outputFile)
        {
            Gguid = gguid;
            Id = id;
        }
    }
}
