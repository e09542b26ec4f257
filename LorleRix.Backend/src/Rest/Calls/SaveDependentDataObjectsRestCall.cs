/*
 * PUTs a list of dependent records under one parent record, at a path built from the parent type,
 * the parent GGUID and the dependent type. The parent ETag goes into a quoted If-Match header. The
 * dependent list itself is the request body.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ParentObjectTypeName}/{ParentGuid}/dependenttype/{DependentDataObjectTypeName}")]
    [HttpMethodPut("DependentDataObjectList")]
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    [HttpHeader("If-Match", "\"{ParentETag}\"")]
    public class SaveDependentDataObjectsRestCall : XrmRestCall<DataObjectList>
    {
        /// <summary>
        /// For some reason the backend (job.accept) does not accept an empty etag, so we send an arbitrary one.
        /// </summary>
        public const string FallbackEtag = "MDthYmM=";

        public ObjectTypeName ParentObjectTypeName { get; }

        public GUID ParentGuid { get; }

        public string ParentETag { get; }

        public ObjectTypeName DependentDataObjectTypeName { get; }

        public IDataObjectList DependentDataObjectList { get; }

        public SaveDependentDataObjectsRestCall(
            ObjectTypeName parentObjectTypeName,
            GUID parentGuid,
            string parentETag,
            ObjectTypeName dependentDataObjectTypeName,
            IDataObjectList dependentDataObjectList)
        {
            // All four arguments must be non-null; any null one throws ArgumentException before
            // any property is set. The parent ETag is the only argument that may be null.
            if (parentObjectTypeName == null || parentGuid == null || dependentDataObjectTypeName == null || dependentDataObjectList == null)
            {
                throw new ArgumentException();
            }

            ParentObjectTypeName = parentObjectTypeName;
            ParentGuid = parentGuid;
            // A null or empty parentETag is replaced with FallbackEtag, so the If-Match header
            // always carries a value.
            ParentETag = string.IsNullOrEmpty(parentETag) ? FallbackEtag : parentETag;
            DependentDataObjectTypeName = dependentDataObjectTypeName;
            DependentDataObjectList = dependentDataObjectList;
        }
    }
}
