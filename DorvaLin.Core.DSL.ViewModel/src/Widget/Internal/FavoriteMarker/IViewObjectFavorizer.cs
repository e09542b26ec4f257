using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker
{
    /// <summary>
    /// Marks view objects as favorites and reads their favorite state.
    /// </summary>
    public interface IViewObjectFavorizer : IFavorizer<ICoreViewObject>
    {
    }
}
