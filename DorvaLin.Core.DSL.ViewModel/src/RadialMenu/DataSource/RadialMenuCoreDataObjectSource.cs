/*
 * Gives the radial menu either a data object or a lazily created complete-object accessor,
 * starting from a context item or from a bare data object.
 */
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.RadialMenu;

namespace DorvaLin.Core.DSL.ViewModel.RadialMenu.DataSource
{
    public class RadialMenuCoreDataObjectSource : IRadialMenuDataSource
    {
        private readonly IContextItemWithDataObject _contextItemWithDataObject;
        private readonly ICoreDataObject _coreDataObject;
        /// <summary>
        /// Created on first request and cached, so later requests return the same accessor.
        /// </summary>
        private ICompleteCoreDataObjectAccessor _completeCoreDataObjectAccessor;

        public RadialMenuCoreDataObjectSource(IContextItemWithDataObject contextItemWithDataObject)
        {
            _contextItemWithDataObject = contextItemWithDataObject;
        }

        public RadialMenuCoreDataObjectSource(ICoreDataObject coreDataObject)
        {
            _coreDataObject = coreDataObject;
        }

        public bool TryGet<TRequestedObject>(out TRequestedObject sourceObject) where TRequestedObject : class
        {
            sourceObject = Get<TRequestedObject>();
            return sourceObject != null;
        }

        private TRequestedObject Get<TRequestedObject>() where TRequestedObject : class
        {
            if (typeof(TRequestedObject) == typeof(ICoreDataObject))
            {
                // The context item's data object takes precedence; the directly passed object is
                // used only when it is missing.
                if (_contextItemWithDataObject?.DataObject != null)
                {
                    return _contextItemWithDataObject.DataObject as TRequestedObject;
                }

                return _coreDataObject as TRequestedObject;
            }

            if (typeof(TRequestedObject) == typeof(ICompleteCoreDataObjectAccessor))
            {
                if (_completeCoreDataObjectAccessor == null)
                {
                    // A context item yields a context-backed accessor, while a bare object yields
                    // a downloader keyed by its type and GGUID. With neither set, the field stays
                    // null and TryGet returns false.
                    if (_contextItemWithDataObject != null)
                    {
                        _completeCoreDataObjectAccessor = new CompleteCoreDataObjectFromContextItemAccessor(_contextItemWithDataObject);
                    }
                    else if (_coreDataObject != null)
                    {
                        _completeCoreDataObjectAccessor = new CompleteCoreDataObjectDownloaderAccessor(_coreDataObject.ObjectType, _coreDataObject.GGUID);
                    }
                }

                return _completeCoreDataObjectAccessor as TRequestedObject;
            }

            // Any other requested type yields null, so TryGet reports false.
            return null;
        }
    }
}
