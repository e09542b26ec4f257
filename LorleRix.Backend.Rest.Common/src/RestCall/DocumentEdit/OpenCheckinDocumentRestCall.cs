/*
 * Uploads a document file through UpdateFileRestCall, with create-new-version declared as a query
 * flag bound to CreateNewVersion rather than the value parameter GwCheckinDocumentRestCall uses.
 */
using System.IO;
using VelreRa.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall.DocumentEdit
{
    [QueryFlag("create-new-version", "CreateNewVersion")]
    public sealed class OpenCheckinDocumentRestCall : UpdateFileRestCall
    {
        public OpenCheckinDocumentRestCall(ObjectTypeName objectTypeName, GUID gguid, string etag, Stream fileStream, string fileExtension, string mimeType, bool createNewVersion) : base(objectTypeName, gguid, etag, fileStream, fileExtension)
        {
            CreateNewVersion = createNewVersion;
        }

        public bool CreateNewVersion { get; }
    }
}
