/*
 * Builds a radial menu view model. It gets the items from the collection factory and initializes
 * all of them at once. It unloads the ones that turn out hidden and orders the visible ones by
 * rank before handing them to the menu. Only the visible items reach the menu, so only they are
 * unloaded later by the menu's own OnUnload.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.RadialMenu
{
    /// <summary>
    /// Builds a radial menu from the items the collection factory makes for the source; items
    /// whose commands are not available are dropped, the rest are ordered by rank.
    /// </summary>
    public class RadialMenuViewModelFactory : IRadialMenuViewModelFactory
    {
        private readonly IRadialMenuItemViewModelCollectionFactory _itemCollectionFactory;

        public RadialMenuViewModelFactory(IRadialMenuItemViewModelCollectionFactory itemCollectionFactory)
        {
            _itemCollectionFactory = itemCollectionFactory;
        }

        public async Task<RadialMenuViewModel> CreateAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget, IRadialMenuDataSource dataSource, ICrossImage centerImage, OpenRadialMenuParameter parameter)
        {
            // A null result from the factory gives an empty menu. ToList fixes the item objects
            // once, so the initialize, unload and filter passes below all work on the same
            // instances and do not enumerate the source again.
            var items = _itemCollectionFactory.CreateItems(sourceForm, sourceWidget, dataSource)?.ToList()
                        ?? new System.Collections.Generic.List<RadialMenuItemViewModel>();

            // Every item is initialized concurrently. Visible is read only after all of them have
            // finished.
            await Task.WhenAll(items.Select(item => item.InitializeAsync()));

            foreach (var hiddenItem in items.Where(item => !item.Visible))
            {
                // Hidden items never reach the menu, so the menu's OnUnload would never reach
                // them; they are unloaded here instead.
                hiddenItem.OnUnload();
            }

            var visibleItems = items
                .Where(item => item.Visible)
                .OrderBy(item => item.Rank ?? int.MaxValue);

            return new RadialMenuViewModel(visibleItems, centerImage, parameter);
        }
    }
}
