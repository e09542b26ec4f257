using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.RadialMenu
{
    /// <summary>
    /// A radial menu being shown: its items, the image in its centre and where it opens. Choosing
    /// an item closes the menu and then runs the item's command.
    /// </summary>
    public class RadialMenuViewModel : BaseViewModel
    {
        private bool _closed;

        public RadialMenuViewModel(IEnumerable<RadialMenuItemViewModel> items, ICrossImage centerImage, OpenRadialMenuParameter parameter)
        {
            Items = items?.ToList() ?? new List<RadialMenuItemViewModel>();
            CenterImage = centerImage;
            Parameter = parameter;
            ExecuteItemCommand = new AsyncCommand<RadialMenuItemViewModel>(ExecuteItemAsync);
        }

        public IReadOnlyList<RadialMenuItemViewModel> Items { get; }

        public ICrossImage CenterImage { get; }

        public OpenRadialMenuParameter Parameter { get; }

        /// <summary>
        /// The origin when the menu was opened without a position.
        /// </summary>
        public CrossPoint CenterPoint => Parameter?.Position ?? CrossPoint.Origin;

        public IAsyncCommand<RadialMenuItemViewModel> ExecuteItemCommand { get; }

        /// <summary>
        /// Raised once, when the menu closes.
        /// </summary>
        public event RadialMenuEventHandler Closed;

        public void Close()
        {
            if (_closed)
            {
                return;
            }

            _closed = true;
            Closed?.Invoke(this);
        }

        private async Task ExecuteItemAsync(RadialMenuItemViewModel item)
        {
            if (item == null || !item.Enabled)
            {
                return;
            }

            Close();
            await item.ExecuteAsync();
        }

        public override void OnUnload()
        {
            foreach (var item in Items)
            {
                item.OnUnload();
            }

            base.OnUnload();
        }
    }
}
