/*
 * Updates a record at type/{ObjectTypeName}/{Gguid} through the base PUT and adds the
 * tag-as-recently-used flag.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectTypeName}/{Gguid}")]
    [QueryFlag("tag-as-recently-used", "TagAsRecentlyUsed")]
    public class UpdateDataObjectRestCall : UpdateDataObjectRestCallBase
    {
        /// <summary>
        /// Drives the tag-as-recently-used query flag.
        /// </summary>
        public bool TagAsRecentlyUsed { get; set; }

        public UpdateDataObjectRestCall(IDataObject dataObject) : base(dataObject)
        {
        }
    }
}
