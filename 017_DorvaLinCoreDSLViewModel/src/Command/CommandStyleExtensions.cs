using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.ViewModel.Command
{
    public static class CommandStyleExtensions
    {
        /// <summary>
        /// Styles without a counterpart here, including any added later, fall back to the normal
        /// button style.
        /// </summary>
        public static ButtonStyle ToButtonStyle(this CommandStyle commandStyle)
        {
            switch (commandStyle)
            {
                case CommandStyle.Destructive:
                    return ButtonStyle.Destructive;
                case CommandStyle.Important:
                    return ButtonStyle.Important;
                case CommandStyle.PreferredAction:
                    return ButtonStyle.PreferredAction;
                default:
                    return ButtonStyle.Normal;
            }
        }
    }
}
