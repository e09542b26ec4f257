/*
 * Saves the dependent records of one parent by PUTting the list to the parent's dependenttype
 * path, with If-Match carrying the parent's ETag. The constructor throws a bare ArgumentException
 * if the parent type, parent GUID, dependent type or list is null. A null or empty parent ETag is
 * swapped for FallbackEtag, so the If-Match header never holds an empty quoted string.
 */
using VelreRa.Attributes;
using System;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [
        RestPath("type/{ParentObjectTypeName}/{ParentGuid}/dependenttype/{DependentDataObjectTypeName}"),
        HttpMethodPut("DependentDataObjectList"),
        HttpHeader("Content-Type", "application/json; charset=UTF-8"),
        HttpHeader("If-Match", "\"{ParentETag}\"")
    ]
    public class SaveDependentDataObjectsRestCall : XrmRestCall<DataObjectList>
    {
        public const string FallbackEtag = "MDthYmM=";

        public ObjectTypeName ParentObjectTypeName { get; }

        public GUID ParentGuid { get; }

        public string ParentETag { get; }

        public ObjectTypeName DependentDataObjectTypeName { get; }

        public IDataObjectList DependentDataObjectList { get; }

        /// <exception cref="ArgumentException">At least one parameter was missing.</exception>
        public SaveDependentDataObjectsRestCall(
            ObjectTypeName parentObjectTypeName,
            GUID parentGuid,
            string parentETag,
            ObjectTypeName dependentDataObjectTypeName,
            IDataObjectList dependentDataObjectList)
        {
            // The ETag is not checked here because a missing one falls back below.
            if (parentObjectTypeName == null ||
                parentGuid == null ||
                dependentDataObjectTypeName == null ||
                dependentDataObjectList == null)
            {
                throw new ArgumentException();
            }

            ParentObjectTypeName = parentObjectTypeName;
            ParentGuid = parentGuid;
            // Example: null or "" gives FallbackEtag, while "abc" is passed on unchanged.
            ParentETag = string.IsNullOrEmpty(parentETag) ? FallbackEtag : parentETag;
            DependentDataObjectTypeName = dependentDataObjectTypeName;
            DependentDataObjectList = dependentDataObjectList;
        }
    }
}
