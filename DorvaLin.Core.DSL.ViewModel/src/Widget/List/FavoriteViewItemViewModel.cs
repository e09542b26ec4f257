/*
 * Declares a list item view model that adds no members of its own; its constructor passes both
 * arguments unchanged to ViewsListItemViewModel.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class FavoriteViewItemViewModel : ViewsListItemViewModel
    {

        public FavoriteViewItemViewModel(IImageProviders imageProviders, ICoreViewObject coreViewObject) : base(imageProviders, coreViewObject)
        {
        }
    }


}
