/*
 * Saves formatted notes of one record by PUTting a ZaldetorMimeMessage as UTF-8 plain text to its
 * NOTES2 notes path, with an "mhtml" file extension header. The private properties only feed the
 * path placeholders and the body, and the constructor stores its arguments without checks.
 */
using VelreRa.Attributes; 
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/{ObjectType}/{Gguid}/notes/NOTES2"),
     HttpMethodPut("ZaldetorMimeMessage"),
     HttpHeader("Content-Type", "text/plain; charset=UTF-8"),
     HttpHeader("ZALDETOR-FILE-EXTENSION", "mhtml")]
    public class SaveFormattedNotesRestCall : XrmRestCall
    {
        private string ObjectType { get; }

        private GUID Gguid { get; }

        private ZaldetorMimeMessage ZaldetorMimeMessage { get; }

        public SaveFormattedNotesRestCall(string objectTypeName, GUID gguid, ZaldetorMimeMessage zaldetorMimeMessage)
        {
            ObjectType = objectTypeName;
            Gguid = gguid;
            ZaldetorMimeMessage = zaldetorMimeMessage;
        }
    }
}
