using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageLoading
{
    public interface IListIconLoader
    {
        /// <summary>
        /// Loads the Icon for a given <see cref="ICoreDataObject"/>
        /// </summary>
        /// <exception cref="System.NotSupportedException">Thrown if the ObjectType of the <see cref="ICoreDataObject"/> is unknown</exception>
        /// <returns><see langword="null"/> if the Icon could not be loaded</returns>
        ICrossImage GetDataObjectIcon(ICoreDataObject coreDataObject, ListSummary listSummary = null);

        /// <summary>
        /// Loads the Icon for a given <see cref="ICoreViewObject"/>
        /// </summary>
        ICrossImage GetViewIcon(ICoreViewObject coreViewObject);
    }
}
