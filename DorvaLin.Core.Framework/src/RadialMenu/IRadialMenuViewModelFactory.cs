/*
 * Asynchronously builds a radial menu view model from the source form and widget, a data source, a
 * center image and opening parameters.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.RadialMenu
{
    public interface IRadialMenuViewModelFactory
    {

        Task<RadialMenuViewModel> CreateAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget, IRadialMenuDataSource dataSource, ICrossImage centerImage, OpenRadialMenuParameter parameter);

    }
}
