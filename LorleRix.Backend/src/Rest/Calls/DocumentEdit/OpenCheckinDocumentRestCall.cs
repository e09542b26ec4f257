/*
 * Performs the same file upload as GwCheckinDocumentRestCall, but declares create-new-version as a
 * QueryFlag bound to CreateNewVersion instead of a valued query parameter.
 */
using VelreRa.Storage;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls.DocumentEdit
{
    [QueryFlag("create-new-version", "CreateNewVersion")]
    public sealed class OpenCheckinDocumentRestCall : UpdateFileRestCall
    {
        public bool CreateNewVersion { get; }

        public OpenCheckinDocumentRestCall(IServerFeatureSet serverFeatureSet, ObjectTypeName objectTypeName, GUID gguid,
            string etag, ICrossPlatformFile file, string fileExtension, string mimeType, bool createNewVersion)
            : base(serverFeatureSet, objectTypeName, gguid, etag, file, fileExtension)
        {
            CreateNewVersion = createNewVersion;
        }
    }
}
