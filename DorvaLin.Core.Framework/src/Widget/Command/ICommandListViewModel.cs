/*
 * A widget that lists command items, with a flag for showing icons and one asynchronous command
 * that runs when an item is selected.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Widget.Command {
    public interface ICommandListViewModel : IWidgetViewModel {

        IReadOnlyList<ICommandItem> Commands { get; }

        bool IconsVisible { get; }

        IAsyncCommand CommandSelectedCommand { get; } 
    }
}
