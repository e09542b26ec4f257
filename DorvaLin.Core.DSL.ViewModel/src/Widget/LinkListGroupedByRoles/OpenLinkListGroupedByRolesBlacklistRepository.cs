/*
 * Supplies fixed sets of link attribute names: a base hidden set for every type pair, extended by
 * two more names only when both source and target types are addresses. The read-only and
 * always-editable sets are always empty here.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles
{
	public class OpenLinkListGroupedByRolesBlacklistRepository : ILinkListGroupedByRolesBlacklistRepository
	{
		private readonly string[] _hiddenLinkAttributes = { "PRIMARYLINKPLUS", "ZALDETOR_TEST", "ITDPROJECTMGMT", "ITDPRJMGMTTRANS" };
		private readonly string[] _hiddenAddressLinkAttributes = { "PRIMARYORG", "SECONDARYORG" };

		public IEnumerable<string> GetHiddenLinkAttributes(ObjectType sourceObjectType, ObjectType targetObjectType)
		{
			if (sourceObjectType.Name == ObjectTypeNames.Address && targetObjectType.Name == ObjectTypeNames.Address)
			{
				// Union also drops duplicates; since the two arrays share no names, this yields
				// all six.
				return _hiddenLinkAttributes.Union(_hiddenAddressLinkAttributes);
			}

			return _hiddenLinkAttributes;
		}

		public IEnumerable<string> GetReadOnlyLinkAttributes(ObjectType sourceObjectType, ObjectType targetObjectType)
		{
			return Enumerable.Empty<string>();
		}

		public IEnumerable<string> GetAlwaysEditableLinkAttributes(ObjectType sourceObjectType, ObjectType targetObjectType)
		{
			return Enumerable.Empty<string>();
		}
	}
}
