/*
 * Supplies link behaviour for the open backend on top of BackendLinkHandlerBase. It reads and
 * writes link query results, translating between the stored LINKDIRECTION, relation name and two
 * role fields and the source/target view that callers use. Roles are swapped when the effective
 * direction is target-to-source between different types. Link description directions come from a
 * text constant, and link table names compare case-insensitively. Parent summaries build caption
 * and description text for addresses, projects and other objects.
 */
using System;
using System.Collections.Generic;
using VelreRa.Extensions;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Linking
{
	/// <summary>
	/// All <see cref="ObjectTypeName"/> related link features that are special for the open backend.
	/// </summary>
	public class OpenBackendLinkHandler : BackendLinkHandlerBase
	{
		public OpenBackendLinkHandler() { }

		/// <summary>
		/// Uses an ordinal, case-insensitive comparison, so table names that differ only in case
		/// compare as equal.
		/// </summary>
		public override IComparer<ObjectTypeName> LinkTableNameComparer { get; } = new ObjectTypeNameComparer();

		private class ObjectTypeNameComparer : IComparer<ObjectTypeName>
		{
			public int Compare(ObjectTypeName left, ObjectTypeName right)
			{
				return string.Compare((string)left, (string)right, StringComparison.OrdinalIgnoreCase);
			}
		}

		public override string GeneralLinkAttribute => string.Empty;

		public override bool LinkDescriptionContainsEffectiveDirectionForDirectedLinks => true;

		public override bool LinkDescriptionContainsEffectiveOrderingForBidirectionalLinks => false;

		/// <summary>
		/// Tied to the previous flag, so both always have the same value.
		/// </summary>
		public override bool StrictDirectionMatchingForDirectedLinksBetweenDifferentTypes => LinkDescriptionContainsEffectiveDirectionForDirectedLinks;

		/// <summary>
		/// The source and target type names are ignored; only the description's direction constant
		/// decides the result.
		/// </summary>
		public override LinkDescriptionDirection ResolveEffectiveLinkDescriptionDirection(DomainEntity.Description.LinkDescription linkDescription,
			ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
		{
			return GetLinkDescriptionDirectionFromConstant(linkDescription.LinkDirection);
		}

		private LinkDescriptionDirection GetLinkDescriptionDirectionFromConstant(string linkDirectionConstant)
		{
			// The constant is matched case-insensitively; null or any unknown value yields Bidirectional.
			switch (linkDirectionConstant?.ToUpperInvariant())
			{
				case "LEFT_TO_RIGHT":
					return LinkDescriptionDirection.LeftToRight;
				case "RIGHT_TO_LEFT":
					return LinkDescriptionDirection.RightToLeft;
				default:
					return LinkDescriptionDirection.Bidirectional;
			};
		}

		public override void ResolveLinkQueryResultParameters(IDataObject linkQueryResultDataObject,
			ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName,
			out string linkAttribute, out LinkDirection effectiveLinkDirection, out string sourceRole, out string targetRole)
		{
			linkAttribute = GetStringFieldValue(linkQueryResultDataObject, FieldNames.Link.RelationName);

			effectiveLinkDirection = GetLinkDirection(linkQueryResultDataObject);
			
			var leftRole = GetStringFieldValue(linkQueryResultDataObject, FieldNames.Link.Role1);
			var rightRole = GetStringFieldValue(linkQueryResultDataObject, FieldNames.Link.Role2);
			
			// Role1 and Role2 are stored in table order. For a target-to-source link between
			// different types they are swapped, e.g. Role1 "manager" and Role2 "employee" give
			// sourceRole "employee" and targetRole "manager"; between objects of the same type no
			// swap happens.
			if (effectiveLinkDirection == LinkDirection.TargetToSource && sourceObjectTypeName != targetObjectTypeName)
			{
				sourceRole = rightRole;
				targetRole = leftRole;
			}
			else
			{
				sourceRole = leftRole;
				targetRole = rightRole;
			}
		}

		private static readonly FieldName LinkDirectionFieldName = (FieldName)"LINKDIRECTION";

		private LinkDirection GetLinkDirection(IDataObject dataObject)
		{
			// An absent or null LINKDIRECTION means Bidirectional; otherwise the text is parsed
			// into a LinkTableDirection and mapped to a LinkDirection.
			if (dataObject.Fields.TryGetValue(LinkDirectionFieldName, out var fieldValue) && fieldValue != null)
			{
				var linkTableDirection = fieldValue.ToString().ToEnumValue<LinkTableDirection>();

				return linkTableDirection.ToLinkDirection();
			}

			return LinkDirection.Bidirectional;
		}

		private string GetStringFieldValue(IDataObject dataObject, FieldName fieldName)
		{
			// Missing and null fields both give null; any other value is returned in its ToString
			// form.
			if (dataObject.Fields.TryGetValue(fieldName, out var fieldValue) && fieldValue != null)
			{
				return fieldValue.ToString();
			}

			return null;
		}

		public override bool LinkTableContainsBothDirectionsForLinksBetweenSameType => false;

		public override void SetLinkQueryResultParameters(IDataObject linkQueryResultDataObject,
			ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName,
			string attribute, LinkDirection effectiveLinkDirection, LinkTableDirection linkTableDirection, string sourceRole, string targetRole)
		{
			linkQueryResultDataObject.Fields[FieldNames.Link.RelationName] = attribute;
			// The direction is stored as the table direction's string form, so GetLinkDirection
			// can parse it back.
			linkQueryResultDataObject.Fields[LinkDirectionFieldName] = effectiveLinkDirection.ToLinkTableDirection().ToStringValue();

			string role1;
			string role2;
			// Mirrors the swap in ResolveLinkQueryResultParameters, so writing and then reading
			// gives back the same source and target roles.
			if (effectiveLinkDirection == LinkDirection.TargetToSource && sourceObjectTypeName != targetObjectTypeName)
			{
				role1 = targetRole;
				role2 = sourceRole;
			}
			else
			{
				role1 = sourceRole;
				role2 = targetRole;
			}

			linkQueryResultDataObject.Fields[FieldNames.Link.Role1] = role1;
			linkQueryResultDataObject.Fields[FieldNames.Link.Role2] = role2;
		}

		public override HardcodedHierarchyDescription GetHardcodedHierarchyDescription(ObjectTypeName objectTypeName)
		{
			return null;
		}

		public override ParentSummary GenerateParentSummary(IDataObject parentDataObject)
		{
			// A null parent gives an empty caption and description rather than null.
			if (parentDataObject == null)
			{
				return new ParentSummary(string.Empty, string.Empty);
			}

			if (parentDataObject.ObjectTypeName == ObjectTypeNames.Address)
			{
				return GenerateAddressParentSummary(parentDataObject);
			}

			if (parentDataObject.ObjectTypeName == ObjectTypeNames.Project)
			{
				return GenerateProjectParentSummary(parentDataObject);
			}

			return GenerateGenericParentSummary(parentDataObject);
		}

		private ParentSummary GenerateAddressParentSummary(IDataObject parentDataObject)
		{
			// A missing organisation flag counts as a person, and missing company or town values
			// become empty strings.
			var isOrg = parentDataObject.GetField<bool?>(FieldNames.Address.IsOrganisation) ?? false;
			var companyName = parentDataObject.GetField<string>(FieldNames.Address.CompanyName) ?? string.Empty;
			var town = parentDataObject.GetField<string>(FieldNames.Address.Town.Index(1)) ?? string.Empty;

			// Organisations show the company name as caption and the town as description.
			if (isOrg)
			{
				return new ParentSummary(companyName, town);
			}

			// Persons get the christian name and name joined by a space as caption, and the
			// company and town joined by ", " as description.
			var name = ConcatenateFields(parentDataObject, " ", FieldNames.Address.ChristianName, FieldNames.Address.Name);
			return new ParentSummary(name, Concatenate(", ", companyName, town));
		}

		private ParentSummary GenerateProjectParentSummary(IDataObject parentDataObject)
		{
			// The caption is built as for generic objects; the description joins the owner and
			// deputy with ", ".
			return new ParentSummary(GenerateGenericParentCaption(parentDataObject),
				ConcatenateFields(parentDataObject, ", ", FieldNames.Project.ProjectOwner, FieldNames.Project.ProjectDeputy));
		}

		private ParentSummary GenerateGenericParentSummary(IDataObject parentDataObject)
		{
			return new ParentSummary(GenerateGenericParentCaption(parentDataObject), string.Empty);
		}

		private string GenerateGenericParentCaption(IDataObject parentDataObject)
		{
			// Uses KEYWORD when the object carries it and INSERTUSER otherwise; a null value
			// becomes an empty string.
			var keywordField = parentDataObject.ContainsField((FieldName)"KEYWORD") ? (FieldName)"KEYWORD" : (FieldName)"INSERTUSER";

			return parentDataObject.GetField<string>(keywordField) ?? string.Empty;
		}
	}
}
