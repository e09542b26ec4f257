using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.ViewModel.Command
{
    public static class CommandStyleExtensions
    {
        /// <summary>
        /// 016's ButtonStyle tells only what a button shows; the display styles map onto it, and
        /// the others (emphasis styles such as Destructive, Important, PreferredAction, and any
        /// added later) fall back to the normal button, caption and icon.
        /// </summary>
        public static ButtonStyle ToButtonStyle(this CommandStyle commandStyle)
        {
            switch (commandStyle)
            {
                case CommandStyle.Icon:
                    return ButtonStyle.ICON;
                case CommandStyle.Caption:
                    return ButtonStyle.CAPTION;
                case CommandStyle.IconAndCaption:
                    return ButtonStyle.ICON_AND_CAPTION;
                default:
                    return ButtonStyle.ICON_AND_CAPTION;
            }
        }
    }
}
