/*
 * A command handler that exposes an icon name and an IconChanged event that listeners can observe.
 */
using System;
using DorvaLin.Core.Framework.Command.Handler;

namespace DorvaLin.Core.Framework.Layout.NavigationBar.Commands
{
    public interface INavigationBarCommandHandler : ICommandHandler
    {

        string IconName { get; }

        event EventHandler IconChanged;

    }
}
