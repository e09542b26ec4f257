/*
 * Wraps one app network item for binding to a launcher tile. Id, name, icon and color are read
 * straight from the item, and the label color is picked against the tile color.
 */
using DorvaLin.Core.DSL.ViewModel.InApp;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Drawing.Colors;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Appselection
{
    public class AppNetworkItemViewModel : BaseViewModel
    {
        public IAppNetworkItem AppNetworkItem { get; }

        public string Id => AppNetworkItem.Reference.ItemId;

        public string Name => AppNetworkItem.Title;

        public ICrossImage Icon => AppNetworkItem.Icon;

        public Color Color => AppNetworkItem.Color;

        public Color TextColor
        {
            get
            {
                // Both launcher label colors and this minimum contrast ratio go to the selection
                // against the tile color, and the result is worked out again on every read.
                const double minimumContrastRatio = 1.5;

                return Color.SelectForegroundColorConsideringMinimumContast(Colors.AppLauncherLabelTextLight,
                    minimumContrastRatio, Colors.AppLauncherLabelTextDark);
            }
        }

        public AppNetworkItemViewModel(IAppNetworkItem appNetworkItem)
        {
            AppNetworkItem = appNetworkItem;
        }
    }
}
