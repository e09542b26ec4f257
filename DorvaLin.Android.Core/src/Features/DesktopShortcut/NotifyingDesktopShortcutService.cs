/*
 * Asks the app's home-screen widgets to refresh after the base service handles a configuration
 * change. The override runs the base handling first, then collects the ids of every placed widget
 * across the application's widget provider types. It drops duplicate ids and sends one update
 * broadcast addressed to this package. If no widgets are placed, no broadcast is sent.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Appwidget;
using Android.Content;
using Java.Lang;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Features.DesktopShortcut;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Storage.Files;

namespace DorvaLin.Android.Core.Features.DesktopShortcut
{
    public class NotifyingDesktopShortcutService : DesktopShortcutService
    {
        private readonly ApplicationBase _application;

        public NotifyingDesktopShortcutService(IInAppDefinitionRepository inAppRepository, IImageProviders imageProviders, 
            IStorageItemRepository storageItemRepository, ICommandDefinitionRepository commandDefinitionRepository, IAppSpecificStrings appSpecificStrings,
            ICrossImageLoader crossImageLoader, IApplicationStates applicationStates, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ApplicationBase application) : base(inAppRepository, imageProviders, storageItemRepository, commandDefinitionRepository, appSpecificStrings, crossImageLoader, applicationStates, objectTypeDefinitionRepository)
        {
            _application = application;
        }
        
        protected override void OnAfterConfigurationChanged()
        {
            // The base handling runs before the broadcast, so the refresh comes after it.
            base.OnAfterConfigurationChanged();
            
            NotifyShortcutsChanged();
        }
        
        /// <summary>
        /// Sends one update broadcast covering every widget of every provider, and each provider
        /// keeps only its own ids.
        /// </summary>
        private void NotifyShortcutsChanged()
        {
            // ToArray runs the lazy enumeration once, and Distinct drops any id reported twice:
            // ids [3, 3, 7] become [3, 7].
            var allWidgetIds = GetAllWidgetIds().Distinct().ToArray();
            // Without any placed widgets no broadcast is sent.
            if (allWidgetIds.Length == 0)
            {
                return;
            }

            var intent = new Intent();
            intent.SetAction(AppWidgetManager.ActionAppwidgetUpdate);
            // Setting the package limits delivery of the broadcast to this app's own receivers.
            intent.SetPackage(_application.PackageName);
            intent.PutExtra(AppWidgetManager.ExtraAppwidgetIds, allWidgetIds);
        
            _application.SendBroadcast(intent);
        }
        
        private IEnumerable<int> GetAllWidgetIds()
        {
            var appWidgetManager = AppWidgetManager.GetInstance(_application);
            foreach (var widgetProviderType in _application.WidgetProviderTypes)
            {
                // The widget manager matches providers by component, which is the package plus the
                // Java class name of each provider type.
                var appWidgetComponent = new ComponentName(_application.PackageName, Class.FromType(widgetProviderType).Name);
                var appWidgetIds = appWidgetManager.GetAppWidgetIds(appWidgetComponent);

                foreach (var appWidgetId in appWidgetIds)
                {
                    // Because of yield, the platform queries run only when the caller enumerates
                    // the result.
                    yield return appWidgetId;
                }
            }
        }
    }
}
