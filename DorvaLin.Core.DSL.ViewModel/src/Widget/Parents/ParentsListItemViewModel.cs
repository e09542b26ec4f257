/*
 * A row for a parent that is already linked: its caption is the parent's caption, it is always
 * deletable and never mandatory. Address parents get a list image created from the parent's GUID
 * and the type's icon name; other types get a CrossImage of the icon name.
 */
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data.Handler.PrimaryLink;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
	public class ParentsListItemViewModel : ParentsListItemViewModelBase
	{
		public ParentsListItemViewModel(ICorePrimaryLinkParent listItemObject, IIconNameRepository iconNameRepository, SimpleCommand<ICorePrimaryLinkParent> removeLinkItemCommand, IImageLoaderProvider imageLoaderProvider) : base(listItemObject, removeLinkItemCommand)
		{
            ObjectTypeName objectTypeName = listItemObject.ObjectType.Name;

		    // Compared on the raw type-name string, so only a name that is exactly "ADDRESS" takes
		    // the image-loader path.
		    if ((string)objectTypeName == "ADDRESS")
		    {
		        Icon = imageLoaderProvider.AddressImageLoader.CreateListImage(Object.Guid,
		            iconNameRepository.GetIconNameForObjectTypeName(objectTypeName));
		    }
		    else
		    {
		        Icon = new CrossImage(iconNameRepository.GetIconNameForObjectTypeName(objectTypeName));
		    }
		}

		public override ObjectTypeName ObjectTypeName => Object.ObjectType.Name;

		public override string Caption => Object.Caption;

		public override bool IsMandatory => false;
		public override bool IsDeletable => true;
	}
}
