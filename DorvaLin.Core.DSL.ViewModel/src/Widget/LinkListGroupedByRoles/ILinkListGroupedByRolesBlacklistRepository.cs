/*
 * Declares a repository that, for a pair of source and target object types, returns the link
 * attribute names to hide, to make read-only and to keep editable.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles
{
    public interface ILinkListGroupedByRolesBlacklistRepository
    {
        IEnumerable<string> GetHiddenLinkAttributes(ObjectType sourceObjectType, ObjectType targetObjectType);

        IEnumerable<string> GetReadOnlyLinkAttributes(ObjectType sourceObjectType, ObjectType targetObjectType);

        IEnumerable<string> GetAlwaysEditableLinkAttributes(ObjectType sourceObjectType, ObjectType targetObjectType);
    }

}
