using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    /// <summary>
    /// Marks records as favorites and reads their favorite state.
    /// </summary>
    public interface IDataObjectFavorizer : IFavorizer<ICoreDataObject>
    {
    }
}
