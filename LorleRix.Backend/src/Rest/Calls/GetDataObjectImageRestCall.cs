/*
 * Describes a download of one data object's image, addressed by type name and guid, into the
 * output file that is passed to the base class. The optional maximum width and height default to
 * null. The call is marked so that not-found errors are not logged, and its private properties
 * fill the path and query placeholders.
 */
using VelreRa.Storage;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectTypeName}/{Gguid}/image")]
    [QueryParameter("max-width", "{MaxWidth}")]
    [QueryParameter("max-height", "{MaxHeight}")]
    [SuppressLoggingNotFoundErrors]
    public class GetDataObjectImageRestCall : XrmFileRestCall
    {
        public GetDataObjectImageRestCall(ObjectTypeName objectTypeName, GUID guid, ICrossPlatformFile outputFile, int? maxWidth = null, int? maxHeight = null) : base(outputFile)
        {
            ObjectTypeName = objectTypeName;
            Gguid = guid;
            MaxWidth = maxWidth;
            MaxHeight = maxHeight;
        }

        private string ObjectTypeName { get; }
        private string Gguid { get; }
        private int? MaxWidth { get; }
        private int? MaxHeight { get; }
    }
}
