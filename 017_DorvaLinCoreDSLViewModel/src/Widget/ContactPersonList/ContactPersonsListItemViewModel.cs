using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.ContactPersonList
{
    public class ContactPersonsListItemViewModel : MassDataListItemViewModel
    {
        public override bool IsNavigatable => true;

        public ContactPersonsListItemViewModel(ICoreDataObject dataObject, ListSummary listSummary, IImageLoaderProvider imageLoaderProvider)
            : base(dataObject, listSummary, imageLoaderProvider)
        {
            // Every entry gets the same fixed user icon, loaded through the address image loader
            // and keyed by the record's GGUID.
            Icon = imageLoaderProvider.AddressImageLoader.CreateListImage(dataObject.GGUID, "permissionowner_user");
        }
    }
}
