/*
 * Defines the view-side header toolbar, with the "view-overflow" menu icon and the "viewMenu"
 * contribution point. When it creates its content, the order is: a cancel button if one exists,
 * then the menu, then the other default items in reverse, then the favorites, each with a
 * descending rank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Framework.Layout.Popup;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class DefaultHeaderViewToolbarViewModel : DefaultHeaderToolbarViewModel
    {
        protected override string MenuIconId => "view-overflow";

        protected override string MenuContributionPointId { get; } = "viewMenu";

        public DefaultHeaderViewToolbarViewModel(IDictionary<string, Func<string, WidgetViewModel>> specialItemFactories,
            ICommandDefinitionRepository commandDefinitionRepository, IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory, ICrossDispatcher crossDispatcher,
            IDateTimeInfoProvider dateTimeInfoProvider, IWidgetViewModelFactory widgetViewModelFactory,
            IImageProviders imageProviders) : base(
            specialItemFactories,
            commandDefinitionRepository, windowManager, popupViewModelFactory, crossDispatcher, dateTimeInfoProvider,
            widgetViewModelFactory, imageProviders)
        {
        }

        protected override DefaultHeaderToolbarContent CreateContent()
        {
            var overflowItems = new DefaultHeaderToolbarContent();
            // Picks the first default button whose command id is the cancel command, or null if
            // there is none.
            var cancelButton = DefaultItems.OfType<ToolbarCommandButtonViewModel>().FirstOrDefault(item => item.CommandId == "smartdesign.base.cancel");

            if (cancelButton != null)
            {
                overflowItems.AddStaticItem(cancelButton);
            }

            overflowItems.AddMenu(Menu);

            // The cancel button is skipped because it was already added. The rest go in reverse
            // order, so defaults A, cancel, B produce cancel, menu, B, A.
            foreach (var defaultItem in DefaultItems.Where(item => item != cancelButton).Reverse())
            {
                overflowItems.AddStaticItem(defaultItem);
            }

            // Favorites get descending ranks: with three favorites, the first gets 3, the second 2
            // and the third 1. Each also gets the menu item matched to it by
            // FindMenuItemForToolbarFavorite.
            var amountOfFavorites = FavoriteItems.Count;
            foreach (var favoriteItem in FavoriteItems)
            {
                overflowItems.AddFavoriteItem(favoriteItem, amountOfFavorites, FindMenuItemForToolbarFavorite(favoriteItem));
                amountOfFavorites--;
            }

            return overflowItems;
        }
    }
}
