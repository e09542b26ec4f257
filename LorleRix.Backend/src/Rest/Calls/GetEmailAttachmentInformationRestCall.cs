using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    ///     Rest Call um eine List alle Attachments einer E-Mail zu laden
    /// </summary>
    [RestPath("type/emailstore/{Gguid}/attachment/list")]
    public class GetEmailAttachmentInformationRestCall : XrmRestCall<DataObjectFileInfoList>
    {
        /// <summary>
        /// Fills the {Gguid} segment of the path, naming the e-mail whose attachment list is
        /// loaded.
        /// </summary>
        public GUID Gguid { get; }

        public GetEmailAttachmentInformationRestCall(GUID gguid)
        {
            Gguid = gguid;
        }
    }
}
