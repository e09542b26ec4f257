/*
 * Presents a view object as a selectable list row that navigates forward, with its view name as
 * the caption and an icon chosen from the view kind.
 */
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class ViewsListItemViewModel : ListItemViewModel<ICoreViewObject>
    {
        public override string Caption => Object?.ViewName;
        public override string Description => string.Empty;
        public override bool Selectable => true;
        public override bool NavigatesForward => true;

        public ViewsListItemViewModel(IImageProviders imageProviders, ICoreViewObject coreViewObject)
            : base(coreViewObject)
        {
            // A null view object gets no icon.
            if (coreViewObject != null)
            {
                // An empty view kind is treated like a missing one, so the object type's generic
                // view icon is used instead of a kind-specific icon.
                var viewKindOrNull = string.IsNullOrEmpty(coreViewObject.ViewKind) ? null : coreViewObject.ViewKind;
                var iconDefinition = viewKindOrNull == null
                    ? coreViewObject.ObjectTypeDefinition.Icons.ViewIcon
                    : coreViewObject.ObjectTypeDefinition.Icons.ViewKindIcon(coreViewObject.ViewKind);

                Icon = imageProviders.GetIconImage(iconDefinition);
            }
        }
    }
}
