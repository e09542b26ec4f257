/*
 * Describes a paged GET of the content of one view. The path holds the object type, the view gguid
 * and an item-type segment, and search, fields, paging, ordering, deactivated and where filters go
 * in as query values. Setting Fields switches the segment from "full" to "list" and also sends the
 * field names. The injected ISmartTagFilterSerializer turns smart tags into the where-string, and
 * it needs the object type given to the constructor. Each value is computed on read, so properties
 * can be set in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/{ObjectType}/view/{Gguid}/{ItemType}")]
	[QueryParameter("search", "{SearchTerm}")]
	[QueryParameter("fields", "{FieldsAsList}")]
	[QueryParameter("entries-per-page", "{EntriesPerPage}")]
	[QueryParameter("page", "{Page}")]
	[QueryParameter("order-by", "{OrderByString}")]
	[QueryParameter("include-deactivated", "{IncludeDeactivatedQueryParameter}")]
	[QueryParameter("where-string", "{WhereString}")]
	public class GetViewContentRestCall : XrmRestCall<DataObjectList>
	{
		private readonly ISmartTagFilterSerializer _smartTagFilterSerializer;

		private string ObjectType { get; }
		private string Gguid { get; }

		public string SearchTerm { get; set; }

		public IReadOnlyCollection<FieldName> Fields { get; set; }
		private string FieldsAsList
		{
			get
			{
				if (Fields != null)
				{
					return string.Join(",", Fields);
				}
				return String.Empty;
			}
		}


		/// <summary>
		/// Any non-null Fields selects "list", even an empty collection, and in that case the
		/// fields value is an empty string.
		/// </summary>
		public string ItemType
		{
			get
			{
				if (Fields != null)
				{
					return "list";
				}
				return "full";

			}
		}

		/// <summary>
		/// Determines whether deactivated contacts may be returned in view calls. Currently this setting must be true if you want to get deactivated contacts at all.
		/// </summary>
		public bool IncludeDeactivatedContacts { get; set; }
		/// <summary>
		/// When the flag is unset this yields null, not "false", so only the true case carries a
		/// value.
		/// </summary>
		public string IncludeDeactivatedQueryParameter
		{
			get
			{
				if (!IncludeDeactivatedContacts)
				{
					return null;
				}
				return "true";
			}
		}

		/// <summary>
		/// The defaults ask for the first page of 100 entries.
		/// </summary>
		public int EntriesPerPage { get; set; } = 100;
		public int Page { get; set; } = 1;

		public IEnumerable<IQueryOrdering> OrderBy { get; set; }
		protected string OrderByString
		{
			get
			{
				if (OrderBy == null)
				{
					return "";
				}

				return String.Join(",", OrderBy.Select(GetOrderByString));
			}
		}

		public IReadOnlyCollection<SmartTag> SmartTags { get; set; }
		public string WhereString => CreateWhereString();

		public GetViewContentRestCall(ISmartTagFilterSerializer smartTagFilterSerializer, string objectType, string gguid)
		{
			_smartTagFilterSerializer = smartTagFilterSerializer;

			ObjectType = objectType;
			Gguid = gguid;
		}

		private string GetOrderByString(IQueryOrdering ordering)
		{
			var sortDirection = "";
			if (ordering.Direction == SortOrderDirection.Descending)
			{
				sortDirection = " DESC";
			}
			return string.Format("{0}{1}", (string)ordering.Field, sortDirection);
		}

		/// <summary>
		/// A null or empty tag collection gives an empty string without calling the serializer.
		/// </summary>
		private string CreateWhereString()
		{
			if (SmartTags == null || !SmartTags.Any())
			{
				return string.Empty;
			}

			return _smartTagFilterSerializer.Serialize(ObjectType, SmartTags);
		}
	}
}
