/*
 * Home-screen widget providers that render shortcut tiles from the shared configuration
 * repository. The two concrete subclasses differ only in which block they show: Type for creation
 * widgets and App for entrance widgets. OnUpdate keeps only the ids bound to this provider class,
 * reloads the repository and rebuilds those widgets. An options change rebuilds only the one
 * widget, without reloading. Update builds a fresh RemoteViews per widget through
 * TileShortcutViewBuilder and pushes it to AppWidgetManager.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using Java.Lang;
using DorvaLin.Android.Core.Features.DesktopShortcut.Builder;
using DorvaLin.Android.Core.Features.DesktopShortcut.Configuration;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;


namespace DorvaLin.Android.Core.Features.DesktopShortcut
{
    public class CreationDesktopShortcutProviderBase : DesktopShortcutProviderBase
    {
        protected override DesktopShortcutBlockConfiguration GetWidgetSpecificConfiguration(
            DesktopShortcutConfiguration configuration)
        {
            // A null configuration yields a null block; Update then falls back to the app label as
            // the title and passes null items.
            return configuration?.Type;
        }
    }

    public class EntranceDesktopShortcutProviderBase : DesktopShortcutProviderBase
    {
        protected override DesktopShortcutBlockConfiguration GetWidgetSpecificConfiguration(
            DesktopShortcutConfiguration configuration)
        {
            return configuration?.App;
        }
    }

    public abstract class DesktopShortcutProviderBase : AppWidgetProvider
    {
        private ComponentName _componentName;

        protected abstract DesktopShortcutBlockConfiguration GetWidgetSpecificConfiguration(DesktopShortcutConfiguration configuration);
        
        public override void OnAppWidgetOptionsChanged(Context context, AppWidgetManager appWidgetManager,
            int appWidgetId, Bundle newOptions)
        {
            // Uses the configuration already loaded in the repository; only OnUpdate reloads it.
            Update(context, appWidgetManager, new[] { appWidgetId });
            base.OnAppWidgetOptionsChanged(context, appWidgetManager, appWidgetId, newOptions);
        }
        
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            // Only widgets whose provider component matches this class are rebuilt. With no match,
            // the method returns before reloading or calling the base.
            var ownWidgetIds = GetOwnWidgetIds(context, appWidgetManager, appWidgetIds).ToArray();
            if (!ownWidgetIds.Any())
            {
                return;
            }

            // Reloading before Update makes the rebuilt widgets reflect the latest stored
            // configuration.
            DesktopShortcutConfigurationRepository.Reload();
            Update(context, appWidgetManager, ownWidgetIds);
            
            base.OnUpdate(context, appWidgetManager, appWidgetIds);
        }

        private IEnumerable<int> GetOwnWidgetIds(Context context, AppWidgetManager appWidgetManager,
            int[] appWidgetIds)
        {
            foreach (var appWidgetId in appWidgetIds)
            {
                // CompareTo returns 0 only when both package and class name match this provider's
                // component.
                if (appWidgetManager.GetAppWidgetInfo(appWidgetId).Provider.CompareTo(GetComponentName(context)) == 0)
                {
                    yield return appWidgetId;
                }
            }
        }

        /// <summary>
        /// Built lazily from the package name and the Java class name of the runtime type, so each
        /// subclass matches its own registered receiver.
        /// </summary>
        private ComponentName GetComponentName(Context context)
        {
            if (_componentName == null)
            {
                _componentName = new ComponentName(context.PackageName, Class.FromType(GetType()).Name);
            }

            return _componentName;
        }

        private void Update(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            var configuration = DesktopShortcutConfigurationRepository.Configuration;
            var widgetSpecificConfiguration = GetWidgetSpecificConfiguration(configuration);
            for (var i = 0; i < appWidgetIds.Length; ++i)
            {
                var options = appWidgetManager.GetAppWidgetOptions(appWidgetIds[i]);
                // Widget options report min width and max height for portrait, and max width and
                // min height for landscape. The current orientation selects the pair that applies.
                var minWidth =
                    options.GetInt(Application.Context.Resources.Configuration.Orientation ==
                                   global::Android.Content.Res.Orientation.Portrait
                                       ? AppWidgetManager.OptionAppwidgetMinWidth
                                       : AppWidgetManager.OptionAppwidgetMaxWidth);
                var maxHeight = options.GetInt(
                    Application.Context.Resources.Configuration.Orientation ==
                    global::Android.Content.Res.Orientation.Portrait
                        ? AppWidgetManager.OptionAppwidgetMaxHeight
                        : AppWidgetManager.OptionAppwidgetMinHeight);

                var remoteView =
                    new RemoteViews(context.PackageName, Resource.Layout.DesktopShortcut);

                // Clearing the content container first makes the tiles added by the builder its
                // only children.
                remoteView.RemoveAllViews(Resource.Id.desktopShortcutContent);
                
                new TileShortcutViewBuilder()
                    .SetSizes(minWidth, maxHeight)
                    .SetTitle(widgetSpecificConfiguration?.Title ?? context.ApplicationInfo.LoadLabel(context.PackageManager))
                    .SetItems(widgetSpecificConfiguration?.Items)
                    .SetEmptyMessage(configuration?.EmptyMessage)
                    .SetHeaderColor(configuration?.HeaderColor ?? Colors.PhoneNavigationBarBackgroundGW.ToAndroidColor())
                    .SetContext(context)
                    .Build(remoteView);

                appWidgetManager.UpdateAppWidget(appWidgetIds[i], remoteView);
            }
        }
    }
}
