/*
 * Wraps a MapApp as a selector entry. Id and Name are read from the wrapped app on each access,
 * the icon is always null and the colour is transparent.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Service.Maps
{
    public class MapAppSelectorItem : ISelectorItem
    {
        /// <summary>
        /// Public, so code holding a chosen entry can get the underlying app back.
        /// </summary>
        public MapApp MapApp { get; }

        public MapAppSelectorItem(MapApp mapApp)
        {
            MapApp = mapApp;
        }

        #region ISelectorItem impl

        public string Id => MapApp.Id;

        public string Name => MapApp.DisplayName;

        public ICrossImage Icon => null;

        public Color Color => Color.Transparent;

        #endregion
    }
}
