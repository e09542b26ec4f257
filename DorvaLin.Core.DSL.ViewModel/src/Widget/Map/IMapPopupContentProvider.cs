/*
 * Declares popup string building for a data object and style, plus an async contact image download
 * that returns a string.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity.Maps;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
    public interface IMapPopupContentProvider
    {
        string GetPopupFromDataObject(ICoreDataObject dataObject, MapsPopupStyle mapsPopupStyle, string contactImage);
        Task<string> DownloadContactImage(ICoreDataObject coreDataObject);
    }
}
