using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;

namespace DorvaLin.Core.DSL.ViewModel.Widget.ContactPersonList
{
    public class ContactPersonsListItemViewModel : MassDataListItemViewModel
    {
        public override bool IsNavigatable => true;

        public ContactPersonsListItemViewModel(ICoreDataObject dataObject, SummaryConfiguration summaryConfiguration, IImageLoaderProvider imageLoaderProvider)
            : base(dataObject, summaryConfiguration, null, true)
        {
            // Every entry gets the same fixed user icon, loaded through the address image loader
            // and keyed by the record's GGUID.
            Icon = imageLoaderProvider.AddressImageLoader.CreateListImage(dataObject.GGUID, "permissionowner_user");
        }
    }
}
