/*
 * Requests, as a DataObjectList, the objects of one dependent type under a single parent object.
 * The path template names the three properties, which are set only by the constructor.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[RestPath("type/{ParentObjectTypeName}/{ParentGuid}/dependenttype/{DependentDataObjectTypeName}/full")]
	public class GetDependentDataObjectsRestCall : XrmRestCall<DataObjectList>
	{
		public ObjectTypeName ParentObjectTypeName { get; }
		public GUID ParentGuid { get; }
		public ObjectTypeName DependentDataObjectTypeName { get; }

		public GetDependentDataObjectsRestCall(ObjectTypeName parentObjectTypeName, GUID parentGuid,
			ObjectTypeName dependentDataObjectTypeName)
		{
			ParentObjectTypeName = parentObjectTypeName;
			ParentGuid = parentGuid;
			DependentDataObjectTypeName = dependentDataObjectTypeName;
		}
	}
}
