/*
 * Builds the action toolbar of a form header from favorite actions, an overflow menu and default
 * static items. ResolveFavorites decides which actions become toolbar favorites, and in read mode
 * on a record form it adds the delete action from the menu ahead of them. CreateContent packs the
 * menu, the favorites and the static items into a DefaultHeaderToolbarContent. The priorities it
 * assigns there decide which favorites DefaultHeaderContent hides first when the header runs short
 * of width.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class DefaultHeaderActionToolbarViewModel : DefaultHeaderToolbarViewModel
    {
        #region Protected Properties (override)

        protected override string MenuIconId => "overflow";
        protected override string MenuContributionPointId => "actionMenu";

        #endregion

        #region Constructor

        public DefaultHeaderActionToolbarViewModel(
            IDictionary<string, System.Func<string, WidgetViewModel>> specialItemFactories,
            ICommandDefinitionRepository commandDefinitionRepository,
            IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory,
            ICrossDispatcher crossDispatcher,
            IDateTimeInfoProvider dateTimeInfoProvider,
            IWidgetViewModelFactory widgetViewModelFactory,
            IImageProviders imageProviders)
            : base(
                specialItemFactories,
                commandDefinitionRepository,
                windowManager,
                popupViewModelFactory,
                crossDispatcher,
                dateTimeInfoProvider,
                widgetViewModelFactory,
                imageProviders)
        {
        }

        #endregion

        #region Private Methods

        protected override IEnumerable<ActionProperty> ResolveFavorites(IEnumerable<ActionProperty> favoriteActions, IEnumerable<ActionProperty> menuActions)
        {
            // The delete action is promoted only in read mode on a record form; a null OwnerForm
            // makes the comparison with true fail, so nothing is added.
            if (Mode == FormState.Read && OwnerForm?.IsRecordForm() == true)
            {
                // The delete action is looked up among the menu actions by its id; a null
                // menuActions yields null and skips the block.
                var deleteAction = menuActions?.FirstOrDefault(action => GetIdFromProperty(action) == "smartdesign.base.delete");

                if (deleteAction != null)
                {
                    // Yielded before any favorite, so the delete action is always first in the
                    // resulting sequence.
                    yield return deleteAction;
                }
            }

            if (favoriteActions != null)
            {
                foreach (var favorite in favoriteActions)
                {
                    yield return favorite;
                }
            }
        }

        protected override DefaultHeaderToolbarContent CreateContent()
        {
            var toolbarContent = new DefaultHeaderToolbarContent();

            // The menu gets InfinitePriority inside AddMenu, so the width logic never picks it for
            // hiding.
            toolbarContent.AddMenu(Menu);

            // Favorites are walked in reverse so the last favorite gets priority 1 and is hidden
            // first; for favorites A, B, C the priorities are C=1, B=2, A=3, so A stays on the
            // toolbar longest.
            var index = 1;

            foreach (var favorite in FavoriteItems.AsEnumerable().Reverse())
            {
                toolbarContent.AddFavoriteItem(favorite, index, FindMenuItemForToolbarFavorite(favorite));
                index++;
            }

            // Static items get InfinitePriority and therefore stay visible regardless of width.
            foreach (var item in DefaultItems)
            {
                toolbarContent.AddStaticItem(item);
            }

            return toolbarContent;
        }

        #endregion
    }
}
