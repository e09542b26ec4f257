/*
 * Abstract fluent builder for a home-screen widget's RemoteViews. Callers chain setters for
 * context, sizes, title, header color, empty message and items, each returning the same instance,
 * and then call Build. Subclasses read the stored values through the protected getters and create
 * per-item views in BuildItemShortcut. GetPendingIntent turns an item into its click broadcast.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using DorvaLin.Android.Core.Features.DesktopShortcut.Configuration;

namespace DorvaLin.Android.Core.Features.DesktopShortcut.Builder
{
    public abstract class DesktopShortcutViewBuilderBase
    {
        /// <summary>
        /// Fills the passed RemoteViews and returns it, so the stored values must be set first.
        /// </summary>
        public abstract RemoteViews Build(RemoteViews remoteViews);

        protected abstract RemoteViews BuildItemShortcut(DesktopShortcutConfigurationItem itemConfiguration);

        protected int Width { get; private set; }
        protected int Height { get; private set; }

        protected Context Context { get; private set; }

        protected string EmptyMessage { get; private set; }

        protected int HeaderColor { get; private set; }

        protected string Title { get; private set; }

        protected DesktopShortcutConfigurationItem[] Items { get; private set; }

        public DesktopShortcutViewBuilderBase SetContext(Context context)
        {
            Context = context;
            return this;
        }

        protected PendingIntent GetPendingIntent(DesktopShortcutConfigurationItem item)
        {
            // Context must already be set, and the item's Command must be non-null, since its hash
            // is taken below.
            Intent intent = new Intent(Context, typeof(DesktopShortcutCommandReceiverBase));
            intent.PutExtra("command", item.Command);
            intent.SetAction(Context.PackageName + ".DESKTOP_SHORTCUT");

            // The command's hash is the request code, so items with different commands get
            // separate PendingIntents. UpdateCurrent refreshes the extras of an existing one with
            // the same code.
            return PendingIntent.GetBroadcast(Context, item.Command.GetHashCode(), intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
        }

        /// <summary>
        /// Subclasses compare these with fixed thresholds; TileShortcutViewBuilder divides Width by
        /// its tile width.
        /// </summary>
        public DesktopShortcutViewBuilderBase SetSizes(int width, int height)
        {
            Width = width;
            Height = height;
            return this;
        }


        public DesktopShortcutViewBuilderBase SetEmptyMessage(string emptyMessage)
        {
            EmptyMessage = emptyMessage;
            return this;
        }

        public DesktopShortcutViewBuilderBase SetHeaderColor(int headerColor)
        {
            HeaderColor = headerColor;
            return this;
        }

        public DesktopShortcutViewBuilderBase SetTitle(string title)
        {
            Title = title;
            return this;
        }

        /// <summary>
        /// Stored as given; null is allowed and TileShortcutViewBuilder treats it as empty.
        /// </summary>
        public DesktopShortcutViewBuilderBase SetItems(DesktopShortcutConfigurationItem[] items)
        {
            Items = items;
            return this;
        }
    }
}
