/*
 * Exposes a single view object to the radial menu.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.DSL.ViewModel.RadialMenu.DataSource
{
    public class RadialMenuCoreViewObjectSource : IRadialMenuDataSource
    {
        private readonly ICoreViewObject _coreViewObject;

        public RadialMenuCoreViewObjectSource(ICoreViewObject coreViewObject)
        {
            _coreViewObject = coreViewObject;
        }

        public bool TryGet<TRequestedObject>(out TRequestedObject sourceObject) where TRequestedObject : class
        {
            // This succeeds only when the view object can be cast to the requested type; otherwise
            // it returns false.
            sourceObject = _coreViewObject as TRequestedObject;
            return sourceObject != null;
        }
    }
}
