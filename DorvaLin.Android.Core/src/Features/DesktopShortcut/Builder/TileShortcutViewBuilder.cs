/*
 * Fills a widget with a header and either a single row of item tiles or an empty-state message.
 * The header holds the app's launcher icon, the title and a tinted bar. Only as many tiles as fit
 * the configured width are added. Each tile shows the item's caption, an icon decoded from a file
 * and a background color. Tapping the icon frame or the title sends that item's command broadcast.
 */
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Features.DesktopShortcut.Configuration;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using Color = Android.Graphics.Color;

namespace DorvaLin.Android.Core.Features.DesktopShortcut.Builder
{
    public class TileShortcutViewBuilder : DesktopShortcutViewBuilderBase
    {
        /// <summary>
        /// The tile count is Width / 60: a width of 250 fits 4 tiles. A width under 60 fits none,
        /// and the content area then shows empty.
        /// </summary>
        private const int APPROX_WIDTH_TILE = 60;
        /// <summary>
        /// A caption wraps to two lines only if it contains a space and Height is above 130. For
        /// "Call home", a height of 140 gives 2 lines and 130 gives 1.
        /// </summary>
        private const int APPROX_MIN_HEIGHT_TWO_LINES = 130;

        protected override RemoteViews BuildItemShortcut(DesktopShortcutConfigurationItem itemConfiguration)
        {
            var view = new RemoteViews(Context.PackageName, Resource.Layout.DesktopShortcutTile);

            view.SetTextViewText(Resource.Id.desktopShortcutTileTitle, itemConfiguration.Caption);
            view.SetTextColor(Resource.Id.desktopShortcutTileTitle, Colors.AppLauncherLabelTextDark.ToAndroidColor());
            // RemoteViews.SetInt calls the named method on the remote TextView.
            view.SetInt(Resource.Id.desktopShortcutTileTitle, "setMaxLines",
                itemConfiguration.Caption.Contains(" ") && Height > APPROX_MIN_HEIGHT_TWO_LINES ? 2 : 1);

            var iconFile = itemConfiguration.IconPath;
            // A path that cannot be decoded yields a null bitmap, which leaves the icon empty.
            view.SetImageViewBitmap(Resource.Id.desktopShortcutTileIcon, global::Android.Graphics.BitmapFactory.DecodeFile(iconFile));
            view.SetInt(Resource.Id.desktopShortcutTileIconFrame, "setBackgroundColor", itemConfiguration.BackgroundColor);

            var pendingIntent = GetPendingIntent(itemConfiguration);
            // The icon frame and the title share one PendingIntent, so both send the same command.
            view.SetOnClickPendingIntent(Resource.Id.desktopShortcutTileIconFrame, pendingIntent);
            view.SetOnClickPendingIntent(Resource.Id.desktopShortcutTileTitle, pendingIntent);
            return view;
        }

        public override RemoteViews Build(RemoteViews remoteViews)
        {
            // The launcher mipmap is looked up by name at runtime; GetIdentifier returns 0 when no
            // such resource exists.
            var iconId = Context.Resources.GetIdentifier("ic_launcher", "mipmap", Context.ApplicationContext.PackageName);

            remoteViews.SetImageViewResource(Resource.Id.desktopShortcutHeaderIcon, iconId);
            remoteViews.SetTextViewText(Resource.Id.desktopShortcutHeaderTitle, Title);
            remoteViews.SetTextColor(Resource.Id.desktopShortcutHeaderTitle, Colors.PhoneNavigationBarTitle.ToAndroidColor());

            remoteViews.SetInt(Resource.Id.desktopShortcutHeaderBar, "setColorFilter", HeaderColor);

            // Null and zero-length item arrays both count as empty, and exactly one of the empty
            // text and the content area is shown.
            var isEmpty = Items == null || Items.Length == 0;

            remoteViews.SetViewVisibility(Resource.Id.desktopShortcutEmpty, isEmpty ? ViewStates.Visible : ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.desktopShortcutContent, isEmpty ? ViewStates.Gone : ViewStates.Visible);

            if (isEmpty)
            {
                SetupEmptyView(remoteViews);
            }
            else
            {
                int itemsPerRow = Width / APPROX_WIDTH_TILE;

                for (int i = 0; i < Items.Length; i++)
                {
                    if (i >= itemsPerRow)
                    {
                        break;
                    }

                    // AddView appends, so these tiles follow any children the passed RemoteViews
                    // already holds in the content container.
                    remoteViews.AddView(Resource.Id.desktopShortcutContent, BuildItemShortcut(Items[i]));
                }
            }

            return remoteViews;
        }

        private void SetupEmptyView(RemoteViews remoteViews)
        {
            var emptyText = EmptyMessage;
            // A null or empty EmptyMessage falls back to the built-in string resource.
            if (string.IsNullOrEmpty(emptyText))
            {
                emptyText = Context.GetString(Resource.String.desktopshortcut_not_available);
            }

            remoteViews.SetTextViewText(Resource.Id.desktopShortcutEmpty, emptyText);
            remoteViews.SetTextColor(Resource.Id.desktopShortcutEmpty, Colors.AppLauncherLabelTextDark.ToAndroidColor());
        }
    }
}
