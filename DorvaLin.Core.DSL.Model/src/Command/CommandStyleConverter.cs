/*
 * Turns style text into CommandStyle values by lowering the input once and switching over
 * lowercase labels; multi-word styles accept both an underscored and a run-together spelling.
 */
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
            // The null-conditional lets null input reach the switch, where it matches no label;
            // lowering with the invariant culture keeps matches independent of the current
            // culture.
            switch (commandStyle?.ToLowerInvariant())
            {
                // Every label must be all lowercase, since an uppercase label could never match
                // the lowered input.
                case "caption":
                    return CommandStyle.Caption;
                case "icon":
                    return CommandStyle.Icon;
                // "IconAndCaption" lowers to "iconandcaption", which matches neither label here
                // and returns null.
                case "icon_and_caption":
                case "iconcaption":
                    return CommandStyle.IconAndCaption;
                case "default":
                    return CommandStyle.Default;
                case "link":
                    return CommandStyle.Link;
                case "in_group":
                case "ingroup":
                    return CommandStyle.InGroup;
                case "main_button":
                case "mainbutton":
                    return CommandStyle.MainButton;
                case "action_button":
                case "actionbutton":
                    return CommandStyle.ActionButton;
                case "cancel_button":
                case "cancelbutton":
                    return CommandStyle.CancelButton;
                case "primary":
                    return CommandStyle.Primary;
                case "non_primary":
                case "nonprimary":
                    return CommandStyle.NonPrimary;
                case "neutral":
                    return CommandStyle.Neutral;
                case "danger":
                    return CommandStyle.Danger;
                case "destructive":
                    return CommandStyle.Destructive;
                case "important":
                    return CommandStyle.Important;
                case "preferred_action":
                case "preferredaction":
                    return CommandStyle.PreferredAction;
                // Hyphenated input such as "main-button" also lands here, so callers must handle
                // null.
                default:
                    return null;
            }
        }
    }
}
