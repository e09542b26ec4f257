/*
 * Map list item view model that passes its data object, summary configuration and image providers
 * to MassDataListItemViewModel, with the base constructor's last argument fixed to false.
 */
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public sealed class MapListItemViewModel : MassDataListItemViewModel
    {
        public MapListItemViewModel(ICoreDataObject coreDataObject, SummaryConfiguration summaryConfiguration, IImageProviders imageProviders) : base(coreDataObject, summaryConfiguration, imageProviders, false)
        {
        }
    }
}
