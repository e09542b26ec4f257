/*
 * Duplicates an object of a given type by a POST to its duplicate route and reads the result as a
 * DataObject. The source id and the copy options go into query parameters. The copy flags are
 * fixed at construction, while the two permission flags can be set later.
 */
using System.Collections.Generic;
using System.Net;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectTypeName}/duplicate")]
    [HttpMethodPost]
    [QueryParameter("gguid", "{Gguid}")]
    [QueryParameter("copy-links", "{CopyLinks}")]
    [QueryParameter("copy-permissions", "{CopyPermissions}")]
    [QueryParameter("include-permissions", "{IncludePermissionsValue}")]
    [QueryParameter("include-syncrecord-permissions", "{IncludeSyncRecordPermissionsValue}")]
    public class DuplicateDataObjectRestCall : XrmRestCall<DataObject>
    {
        public string ObjectTypeName { get; }
        public string Gguid { get; }
        public string CopyLinks { get; }
        public string CopyPermissions { get; }
        public bool IncludePermissions { get; set; }
        public bool IncludeSyncRecordPermissions { get; set; }
        
        /// <summary>
        /// Yields "true" or null, never "false". CopyLinks and CopyPermissions, by contrast, always
        /// carry "true" or "false".
        /// </summary>
        private string IncludePermissionsValue => IncludePermissions ? "true" : null;
        private string IncludeSyncRecordPermissionsValue => IncludeSyncRecordPermissions ? "true" : null;

        public DuplicateDataObjectRestCall(ObjectTypeName objectTypeName, GUID guid, bool copyLinks, bool copyPermissions)
        {
            ObjectTypeName = objectTypeName;
            Gguid = guid;
            CopyLinks = copyLinks ? "true" : "false";
            CopyPermissions = copyPermissions ? "true" : "false";
        }

        /// <summary>
        /// Adds 201 Created to the base class's success codes, so a Created reply also counts as
        /// success. The method is sealed, so subclasses cannot change this set.
        /// </summary>
        protected sealed override void AssembleSuccessStatusCodes(HashSet<HttpStatusCode> successStatusCodes)
        {
            base.AssembleSuccessStatusCodes(successStatusCodes);
            successStatusCodes.Add(HttpStatusCode.Created);
        }
    }
}
