/*
 * Uploads a document file through UpdateFileRestCall and adds a create-new-version query parameter
 * whose value comes from CreateNewVersion. Apart from that flag, every argument except mimeType is
 * passed to the base constructor.
 */
using VelreRa.Storage;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls.DocumentEdit
{
    /// <summary>
    /// This is a valued parameter filled from the {CreateNewVersion} template, whereas
    /// OpenCheckinDocumentRestCall declares the same name as a QueryFlag bound to the property.
    /// </summary>
    [QueryParameter("create-new-version", "{CreateNewVersion}")]
    public sealed class GwCheckinDocumentRestCall : UpdateFileRestCall
    {
        public bool CreateNewVersion { get; }

        public GwCheckinDocumentRestCall(IServerFeatureSet serverFeatureSet, ObjectTypeName objectTypeName, GUID gguid,
            string etag, ICrossPlatformFile file, string fileExtension, string mimeType, bool createNewVersion)
            : base(serverFeatureSet, objectTypeName, gguid, etag, file, fileExtension)
        {
            CreateNewVersion = createNewVersion;
        }
    }
}
