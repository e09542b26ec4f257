/*
 * Downloads the file of one data object into the given output file. The object type and id are
 * kept as strings for the route placeholders of the same names.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectTypeName}/{Gguid}/file")]
    public class DownloadDataObjectFileRestCall : XrmFileRestCall
    {
        public string ObjectTypeName { get; }
        public string Gguid { get; }

        public DownloadDataObjectFileRestCall(ObjectTypeName objectTypeName, GUID gguid, VelreRa.Storage.ICrossPlatformFile outputFile) : base(outputFile)
        {
            ObjectTypeName = objectTypeName;
            Gguid = gguid;
        }
    }
}
