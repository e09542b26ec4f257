/*
 * Uploads a document file through UpdateFileRestCall and passes CreateNewVersion as the value of a
 * create-new-version query parameter, whereas OpenCheckinDocumentRestCall declares it as a query
 * flag instead.
 */
using System.IO;
using VelreRa.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall.DocumentEdit
{
    [QueryParameter("create-new-version", "{CreateNewVersion}")]
    public sealed class GwCheckinDocumentRestCall : UpdateFileRestCall
    {
        public GwCheckinDocumentRestCall(ObjectTypeName objectTypeName, GUID gguid, string etag, Stream fileStream, string fileExtension, string mimeType, bool createNewVersion) : base(objectTypeName, gguid, etag, fileStream, fileExtension)
        {
            CreateNewVersion = createNewVersion;
        }

        public bool CreateNewVersion { get; }
    }
}
