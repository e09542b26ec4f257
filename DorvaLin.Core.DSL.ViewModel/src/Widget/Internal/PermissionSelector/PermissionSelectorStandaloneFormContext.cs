/*
 * Plain settings that a standalone permission selector form is opened with: the object type, the
 * permission and disabled GUID lists, the selection and conflict-checking flags, the data object
 * and the right.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector
{
    public class PermissionSelectorStandaloneFormContext : IStandaloneFormContext
    {
        public ObjectTypeName ObjectTypeName { get; set; }
        public List<GUID> PermissionsToHaveAtLeastOneOf { get; set; }
        public List<GUID> DisabledGuids { get; set; }

        public bool NeedAtLeastOneSelected { get; set; }
        public bool ConflictCheckingAllowed { get; set; }

        public ICoreDataObject CoreDataObject { get; set; }

        public Permission.Right Right { get; set; }
    }
}
