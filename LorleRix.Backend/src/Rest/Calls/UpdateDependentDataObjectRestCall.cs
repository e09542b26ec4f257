/*
 * Updates a dependent record nested under its parent, with a path of parent type, parent GGUID,
 * dependent type and dependent GGUID. The base supplies the PUT, the If-Match header and the
 * returned tag.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ParentObjectTypeName}/{ParentGguid}/dependenttype/{ObjectTypeName}/{Gguid}")]
    public class UpdateDependentDataObjectRestCall : UpdateDataObjectRestCallBase
    {
        public string ParentObjectTypeName { get; }

        public string ParentGguid { get; }

        public bool TagAsRecentlyUsed { get; set; }

        /// <summary>
        /// The base constructor runs first, so an invalid dataObject throws before the parent
        /// values are stored.
        /// </summary>
        public UpdateDependentDataObjectRestCall(
            ObjectTypeName parentObjectTypeName,
            GUID parentGguid,
            IDataObject dataObject) : base(dataObject)
        {
            this.ParentObjectTypeName = parentObjectTypeName;
            this.ParentGguid = parentGguid;
        }
    }
}
