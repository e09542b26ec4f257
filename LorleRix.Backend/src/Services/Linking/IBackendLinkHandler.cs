/*
 * Holds the backend-specific rules for links between object types. These are naming constants, a
 * table-name comparer, flags describing how link descriptions and link tables store direction and
 * ordering, and methods that move attribute, direction and roles between a link query result data
 * object and out values.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace LorleRix.Backend.Services.Linking
{
	public interface IBackendLinkHandler
	{
		string GeneralLinkAttribute { get; }
		IComparer<ObjectTypeName> LinkTableNameComparer { get; }

		bool LinkDescriptionContainsEffectiveDirectionForDirectedLinks { get; }
		bool LinkDescriptionContainsEffectiveOrderingForBidirectionalLinks { get; }
		bool LinkTableContainsBothDirectionsForLinksBetweenSameType { get; }

		bool StrictDirectionMatchingForDirectedLinksBetweenDifferentTypes { get; }

		/// <summary>
		/// ResolveLinkQueryResultParameters and SetLinkQueryResultParameters work as counterparts
		/// over the same data object: one reads attribute, effective direction and roles out, and
		/// the other writes them in, taking the link table direction as extra input.
		/// </summary>
		LinkDescriptionDirection ResolveEffectiveLinkDescriptionDirection(LinkDescription linkDescription, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName);
		void ResolveLinkQueryResultParameters(IDataObject linkQueryResultDataObject, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName,
		                                      out string attribute, out LinkDirection effectiveLinkDirection, out string sourceRole, out string targetRole);

		void SetLinkQueryResultParameters(IDataObject linkQueryResultDataObject, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName, string attribute, LinkDirection effectiveLinkDirection, LinkTableDirection linkTableDirection, string sourceRole, string targetRole);

		HardcodedHierarchyDescription GetHardcodedHierarchyDescription(ObjectTypeName objectTypeName);

		ParentSummary GenerateParentSummary(IDataObject parentDataObject);
	}
}
