/*
 * DataObjectList variant for suggested objects, converted by SuggestedDataObjectListConverter.
 * Both constructors start the base list empty and then append the given objects.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    [PublicAPI]
	[JsonConverter(typeof(SuggestedDataObjectListConverter))]
	public class SuggestedDataObjectList : DataObjectList
	{
		public SuggestedDataObjectList(params IDataObject[] dataObject) : base(new IDataObject[0])
		{
			AddRange(dataObject);
		}

		/// <summary>
		/// A null sequence yields an empty list instead of failing.
		/// </summary>
		public SuggestedDataObjectList(IEnumerable<IDataObject> dataObjects) : base(new IDataObject[0])
		{
			if (dataObjects != null)
			{
				AddRange(dataObjects);
			}
		}
	}

}
