namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    using Core.Framework.Data;
    using Core.Framework.Data.Permission.Level;
    using LorleRix.DomainEntity;
    using System.Collections.Generic;

    /// <summary>
    /// Contains the different information about a selector view
    /// </summary>
    [VelreRa.Attributes.UsedInGeneratedCode]
    public class PermissionSelectorParameters
    {
        /// <summary>
        /// Type of the data object used in the selector view
        /// </summary>
        public ObjectTypeName ObjectTypeName { get; set; }
        /// <summary>
        /// Guids of owners of which at least one has to stay unselected
        /// </summary>
        public IReadOnlyList<GUID> OwnerGuidsToLeaveOneUnselected { get; set; }
        /// <summary>
        /// Guids initially disabled
        /// </summary>
        public IReadOnlyList<GUID> DisabledOwnerGuids { get; set; }
        /// <summary>
        /// True if at least one entry has to stay selected
        /// </summary>
        public bool NeedAtLeastOneSelected { get; set; }
        /// <summary>
        /// True if the list of permissions needs to check for conflicting permissions, i.e. whether there are
        /// rules that specify more permissions than closed access
        /// </summary>
        public bool ConflictCheckingAllowed { get; set; }
        /// <summary>
        /// To get the current data object on screen
        /// </summary>
        public ICoreDataObject CoreDataObject { get; set; }
        /// <summary>
        /// The permission right the selection is made for
        /// </summary>
        public PermissionRight Right { get; set; }
        /// <summary>
        /// For when we want to preselect a few entries
        /// </summary>
        public IReadOnlyList<GUID> SelectedOwnerGuids { get; set; }
    }
}
