/*
 * Requests the image of one data object into an output file, with optional maximum width and
 * height passed as query parameters.
 */
using VelreRa.Attributes;
using VelreRa.Storage;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [QueryParameter("max-width", "{MaxWidth}")]
    [QueryParameter("max-height", "{MaxHeight}")]
    [RestPath("type/{ObjectTypeName}/{Gguid}/image")]
    public class GetDataObjectImageRestCall : XrmFileRestCall
    {
        private string ObjectTypeName { get; }

        private string Gguid { get; }

        /// <summary>
        /// Null by default; the constructor passes through whatever the caller gives, with no range
        /// check.
        /// </summary>
        private int? MaxWidth { get; }

        private int? MaxHeight { get; }

        /// <summary>
        /// The domain-typed object type and GUID are assigned to string properties, which are named
        /// like the path placeholders.
        /// </summary>
        public GetDataObjectImageRestCall(ObjectTypeName objectTypeName, GUID guid, ICrossPlatformFile outputFile, int? maxWidth = null, int? maxHeight = null)
            : base(outputFile)
        {
            ObjectTypeName = objectTypeName;
            Gguid = guid;
            MaxWidth = maxWidth;
            MaxHeight = maxHeight;
        }
    }
}
