/*
 * Opens radial menus through three entry points: a mass-data list entry, a reference given only by
 * type and GGUID, and a caller-supplied data source. Each entry point checks its inputs, builds or
 * takes an IRadialMenuDataSource, and then calls one shared helper. The helper awaits creation of
 * the menu view model and then asks the window manager to show it.
 */
using System;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.RadialMenu.DataSource;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.List;

namespace DorvaLin.Core.DSL.ViewModel.RadialMenu
{
    /// <summary>
    /// Extension methods that open a radial menu for a list entry, a referenced record or any data
    /// source, and only while the source form is a full form (not shown as a popup).
    /// </summary>
    public static class RadialMenuExtensions
    {
        public static Task ShowForMassDataListItemAsync(this IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, IFormViewModel sourceForm,
            WidgetViewModel sourceWidget, MassDataListItemViewModel massDataListItemViewModel, OpenRadialMenuParameter openRadialMenuParameter)
        {
            // No menu opens inside a popup or without a source form. Skipping the menu returns a
            // completed task, so callers can always await the result.
            if (openRadialMenuParameter == null || massDataListItemViewModel?.Object == null || sourceForm?.PopupStyle != null || sourceForm == null)
            {
                return Task.FromResult(true);
            }

            // The list entry's object becomes the data source, and the entry's icon becomes the
            // menu's center image.
            RadialMenuCoreDataObjectSource radialMenuDataSource = new RadialMenuCoreDataObjectSource(massDataListItemViewModel.Object);
            return CreateAndShowRadialMenuAsync(radialMenuViewModelFactory, windowManager, sourceForm, sourceWidget, radialMenuDataSource, massDataListItemViewModel.Icon, openRadialMenuParameter);
        }

        public static Task ShowForDataObjectReferenceListItemAsync(this IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager,
            ICoreDataObjectFactory coreDataObjectFactory, IFormViewModel sourceForm, WidgetViewModel sourceWidget, IListItemViewModel listItemViewModel,
            Model.Data.ObjectType dataObjectType, GUID dataObjectGguid, OpenRadialMenuParameter openRadialMenuParameter)
        {
            // The reference path also needs an object type and a non-empty GGUID, because it has
            // no loaded object to read them from.
            if (openRadialMenuParameter == null || listItemViewModel == null || sourceForm?.PopupStyle != null || sourceForm == null || dataObjectType == null || string.IsNullOrEmpty((string)dataObjectGguid))
            {
                return Task.FromResult(true);
            }

            // A partial domain object holds only the type name and the GGUID. Because the data
            // source is built from a core object, a later accessor request becomes a downloader
            // keyed by that type and GGUID.
            LorleRix.DomainEntity.DataObject partialDataObject = new LorleRix.DomainEntity.DataObject(dataObjectType.Name);
            partialDataObject.SetField(LorleRix.DomainEntity.FieldNames.Gguid, dataObjectGguid);

            RadialMenuCoreDataObjectSource radialMenuDataSource = new RadialMenuCoreDataObjectSource(coreDataObjectFactory.CreatePartial(partialDataObject, dataObjectType));
            return CreateAndShowRadialMenuAsync(radialMenuViewModelFactory, windowManager, sourceForm, sourceWidget, radialMenuDataSource, listItemViewModel.Icon, openRadialMenuParameter);
        }

        public static Task ShowForDataSourceAsync(this IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, IFormViewModel sourceForm,
            WidgetViewModel sourceWidget, IRadialMenuDataSource radialMenuDataSource, ICrossImage centerImage, OpenRadialMenuParameter openRadialMenuParameter)
        {
            // Here the caller supplies the data source and the center image directly, so only the
            // form, the parameter and the source are checked.
            if (openRadialMenuParameter == null || sourceForm?.PopupStyle != null || sourceForm == null || radialMenuDataSource == null)
            {
                return Task.FromResult(true);
            }

            return CreateAndShowRadialMenuAsync(radialMenuViewModelFactory, windowManager, sourceForm, sourceWidget, radialMenuDataSource, centerImage, openRadialMenuParameter);
        }
        
        private static async Task CreateAndShowRadialMenuAsync(IRadialMenuViewModelFactory radialMenuViewModelFactory, IWindowManager windowManager, IFormViewModel sourceForm,
            WidgetViewModel sourceWidget, IRadialMenuDataSource radialMenuDataSource, ICrossImage centerImage, OpenRadialMenuParameter openRadialMenuParameter)
        {
            // Showing waits until creation finishes, and an exception from CreateAsync surfaces
            // through the returned task without showing any menu.
            RadialMenuViewModel radialMenuViewModel = await radialMenuViewModelFactory.CreateAsync(sourceForm, sourceWidget, radialMenuDataSource, centerImage, openRadialMenuParameter);
            windowManager.ShowRadialMenu(radialMenuViewModel);
        }
    }
}
