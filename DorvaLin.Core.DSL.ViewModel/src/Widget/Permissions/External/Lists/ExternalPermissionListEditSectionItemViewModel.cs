/*
 * Immutable data holder for one chip in an external permission list section. It pairs a permission
 * entry with the title, icon, internal-owner flag and removability that the section view model
 * computes and the renderer reads.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Data.Permission.Entry;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists
{
    public class ExternalPermissionListEditSectionItemViewModel : BaseViewModel
    {
        public ICoreExternalPermissionEntry Entry { get; }
        public string Title { get; }
        public bool IsInternalOwner { get; }
        public Framework.Common.Imaging.ICrossImage Icon { get; }
        public bool Removable { get; }

        public ExternalPermissionListEditSectionItemViewModel(ICoreExternalPermissionEntry entry, string title, bool isInternalOwner, Framework.Common.Imaging.ICrossImage icon, bool removable)
        {
            Entry = entry;
            Title = title;
            IsInternalOwner = isInternalOwner;
            Icon = icon;
            Removable = removable;
        }
    }
}
