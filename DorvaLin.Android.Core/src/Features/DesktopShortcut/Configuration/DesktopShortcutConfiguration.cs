/*
 * Immutable data holders for the desktop shortcut widgets. The root holds two blocks, App and
 * Type, plus a message for the empty state and a header color. Each block has a title and an array
 * of items, and each item carries an icon path, an ARGB background color, a caption and a command.
 * All values are set once through the constructors and are read-only after that.
 */
namespace DorvaLin.Android.Core.Features.DesktopShortcut.Configuration
{
    public class DesktopShortcutConfiguration
    {
        public DesktopShortcutBlockConfiguration App { get; }
        public DesktopShortcutBlockConfiguration Type { get; }
        public string EmptyMessage { get; }
        public int HeaderColor { get; }

        public DesktopShortcutConfiguration(DesktopShortcutBlockConfiguration app, DesktopShortcutBlockConfiguration type, 
            string emptyMessage, int headerColor)
        {
            App = app;
            Type = type;
            EmptyMessage = emptyMessage;
            HeaderColor = headerColor;
        }
    }
    
    public class DesktopShortcutBlockConfiguration
    {
        public string Title { get; }
        public DesktopShortcutConfigurationItem[] Items { get; }

        public DesktopShortcutBlockConfiguration(string title, DesktopShortcutConfigurationItem[] items)
        {
            Title = title;
            Items = items;
        }
    }

    public class DesktopShortcutConfigurationItem
    {
        public int BackgroundColor { get; }
        public string IconPath { get; }
        public string Caption { get; }
        public string Command { get; }

        /// <summary>
        /// Parameter order (path, color, caption, command) differs from the property order, so
        /// positional callers must follow this signature.
        /// </summary>
        public DesktopShortcutConfigurationItem(string path, int color, string caption, string command)
        {
            IconPath = path;
            BackgroundColor = color;
            Caption = caption;
            Command = command;
        }
    }
}
