/*
 * Fixed selector entry placed alongside map app entries. It has an empty id, the localized
 * always-ask label, no icon and a transparent colour, and holds no state of its own.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Service.Maps
{
    public class MapAppSelectorAlwaysAskItem : ISelectorItem
    {
        #region ISelectorItem impl

        public string Id => string.Empty;

        public string Name => Strings.MapAppSelectionAlwaysAskLabel;

        public ICrossImage Icon => null;

        public Color Color => Color.Transparent;

        #endregion
    }
}
