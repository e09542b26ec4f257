/*
 * Options for building the window. Extra home commands start as an empty list rather than null.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Layout.NavigationBar.Commands;

namespace DorvaLin.Core.Framework.Layout
{
    public class WindowParameters
    {
        public IReadOnlyList<NavigationBarCommandHandlerBase> ExtraHomeCommands { get; set; } = System.Array.Empty<NavigationBarCommandHandlerBase>();
    }
}
