/*
 * Creates a new data object by POST and returns the tag the base call reads from the response
 * location, optionally flagging the object as recently used.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[QueryFlag("tag-as-recently-used", "TagAsRecentlyUsed")]
	public class CreateDataObjectRestCall : CreateObjectRestCallBase<IDataObject, DataObjectTag>
	{
		public bool TagAsRecentlyUsed { get; set; }

		public CreateDataObjectRestCall(IDataObject dataObject)
			: base(dataObject)
		{
			// A new object must have a type and no GGUID yet; the base constructor has already
			// stored it when this check runs.
			if (dataObject == null ||
			    dataObject.GGUID != null ||
			    dataObject.ObjectTypeName == null)
			{
				throw new ArgumentException();
			}
		}

		protected override DataObjectTag CreateObjectTag(DataObjectTag dataObjectTag)
		{
			return dataObjectTag;
		}
	}
}
