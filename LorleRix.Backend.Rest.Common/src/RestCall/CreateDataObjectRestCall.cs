/*
 * Creates a new data object through the inherited POST to type/{ObjectTypeName}, optionally adding
 * the tag-as-recently-used flag, and wraps the returned id and ETag in a DataObjectTag.
 */
using VelreRa.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{

    [QueryFlag("tag-as-recently-used", nameof(TagAsRecentlyUsed))]

    public class CreateDataObjectRestCall : CreateObjectRestCallBase<IDataObject, DataObjectTag>
    {
        public bool TagAsRecentlyUsed { get; set; }

        public CreateDataObjectRestCall(IDataObject dataObject) : base(dataObject)
        {
            // Only objects with no GGUID yet and a set type name are accepted, since the id is
            // read back from the response and the type name fills the path.
            if (dataObject == null || dataObject.GGUID != null || dataObject.ObjectTypeName == null)
            {
                 throw new System.ArgumentException();
            }            
        }

        /// <summary>
        /// Converts the string type name and the id back into their domain types for the tag.
        /// </summary>
        protected override DataObjectTag CreateObjectTag(GUID guid, string etag)
        {
            return new DataObjectTag((ObjectTypeName)ObjectTypeName, new GUID((string)guid), etag);
        }
    }
}
