/*
 * Declares the factory contract that builds an expandable permission item view model from one
 * direct permission entry, the data object that owns that entry, and the form view model hosting
 * it.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Data.Permission.Level;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items
{
    public interface IInternalPermissionItemViewModelFactory
    {
        IInternalPermissionExpandableItemViewModel CreateExpandableItem(ICoreDirectPermissionEntry entry, ICoreDataObject ownerCoreDataObject, IFormViewModel ownerForm);
    }
}
