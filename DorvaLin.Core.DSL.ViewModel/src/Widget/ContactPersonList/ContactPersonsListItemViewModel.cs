/*
 * Contact person list entry that can always be navigated to, with an icon built from the record's
 * address list image and a fixed user image resource.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;

namespace DorvaLin.Core.DSL.ViewModel.Widget.ContactPersonList
{
    public class ContactPersonsListItemViewModel : MassDataListItemViewModel
    {
        /// <summary>
        /// Returns true for every entry, whatever its data.
        /// </summary>
        public override bool IsNavigatable => true;

        public ContactPersonsListItemViewModel(ICoreDataObject dataObject, SummaryConfiguration summaryConfiguration, IImageProviders imageProviders)
            : base(dataObject, summaryConfiguration, null, true)
        {
            // Every entry gets the address photo keyed by the record's GGUID, with the same fixed
            // user icon as fallback.
            var imageBuilder = new CrossImageBuilder();
            imageProviders.AddressImages.AddListImageToBuilder(imageBuilder, dataObject.GGUID);
            // The user resource is added after the address image, and Build runs only once both
            // are on the builder.
            Icon = imageBuilder.AddImageResource("permissionowner_user").Build();
        }
    }
}
