/*
 * Fetches metadata for selected object types, optionally with tree suggests, with an
 * IfNoneMatchEtag from IETagRestCall. The V7 class only adds its version attribute to the base.
 * The V8 class repeats the same members and attributes instead of inheriting them.
 */
using System;
using System.Collections.Generic;
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("metadata")]
    [QueryParameter(name: "object-types", value: "{ObjectTypeNamesAsList}")]
    [QueryFlag(name: "include-treesuggests", propertyName: nameof(IncludeTreeSuggests))]
    public class GetMetadataRestCall : XrmRestCall<Metadata>, IETagRestCall
    {
	    public string IfNoneMatchEtag { get; set; }
		public bool IncludeTreeSuggests { get; set; }
        public IEnumerable<ObjectTypeName> ObjectTypeNames { get; set; }

	    public string ObjectTypeNamesAsList
		{
			get
			{
				// Null names give an empty parameter; otherwise names A and B become A,B.
				if (this.ObjectTypeNames != null)
				{
					return String.Join(",", this.ObjectTypeNames);
				}
				return String.Empty;
			}
		}
	}

    [RestServerInterfaceVersion("v7.0")]
    public class GetMetadataV7RestCall : GetMetadataRestCall
    {
    }

    /// <summary>
    /// V8 declares its path, parameter and flag itself because it does not derive from
    /// GetMetadataRestCall.
    /// </summary>
    [RestServerInterfaceVersion("v8.0")]
    [RestPath("metadata")]
    [QueryParameter(name: "object-types", value: "{ObjectTypeNamesAsList}")]
    [QueryFlag(name: "include-treesuggests", propertyName: nameof(IncludeTreeSuggests))]
    public class GetMetadataV8RestCall : XrmRestCall<Metadata>, IETagRestCall
    {
	    public string IfNoneMatchEtag { get; set; }
		public bool IncludeTreeSuggests { get; set; }
        public IEnumerable<ObjectTypeName> ObjectTypeNames { get; set; }

	    public string ObjectTypeNamesAsList
		{
			get
			{
				if (this.ObjectTypeNames != null)
				{
					return String.Join(",", this.ObjectTypeNames);
				}
				return String.Empty;
			}
		}
	}
}
