using System;

namespace DorvaLin.Core.DSL.Model.Command
{
    public static class CommandStyleConverter
    {
        /// <summary>
        /// Matching ignores case. "icon_and_caption" and "iconcaption" are aliases. Null or unknown
        /// text gives null, not a default style.
        /// </summary>
        public static CommandStyle? FromString(string commandStyle)
        {
            switch (commandStyle?.ToLowerInvariant())
            {
                case "caption":
                    return CommandStyle.Caption;
                case "icon":
                    return CommandStyle.Icon;
                case "icon_and_caption":
                case "iconcaption":
                    return CommandStyle.IconAndCaption;
                default:
                    return null;
            }
        }
    }
}
