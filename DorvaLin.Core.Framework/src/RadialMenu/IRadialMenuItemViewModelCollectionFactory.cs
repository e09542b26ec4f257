/*
 * Produces the item view models of a radial menu from the source form, the source widget and a
 * data source.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.RadialMenu
{
    public interface IRadialMenuItemViewModelCollectionFactory
    {

        IEnumerable<RadialMenuItemViewModel> CreateItems(IFormViewModel sourceForm, WidgetViewModel sourceWidget, IRadialMenuDataSource dataSource);

    }
}
