/*
 * Declares two ways to create a captioned command list popup: from command ids or from command
 * handlers.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Command.Handler;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup.CommandLists
{
    public interface ICommandListPopupFactory
    {
        ICommandListPopup Create(
            IEnumerable<string> commandIds,
            string caption);

        ICommandListPopup Create(IEnumerable<ICommandHandler> commandHandlers, string caption);
    }
}
