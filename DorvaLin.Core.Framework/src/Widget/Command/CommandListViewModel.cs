/*
 * Backs a list of selectable commands. The items are copied into an array at construction, and
 * icons are shown when at least one item has a valid icon. Selecting an item dismisses the owning
 * form before running that item's command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Core.Framework.Widget.Command
{
    [UseAssociatedViewForAllSubclassesOf(typeof(ICommandListViewModel))]
    public class CommandListViewModel :
        WidgetViewModel,
        ICommandListViewModel
    {
        public bool Enabled { get; set; } = true;
        public IReadOnlyList<ICommandItem> Commands { get; }

        public bool IconsVisible => Commands.Any(command => command.Icon != null && command.Icon.Valid);

        /// <summary>
        /// A new command object is created on every read of this property.
        /// </summary>
        public IAsyncCommand CommandSelectedCommand =>
            new AsyncCommand<ICommandItem>(CommandSelected);

        public CommandListViewModel(IEnumerable<ICommandItem> commandItems)
        {
            // A null sequence gives an empty list, and ToArray snapshots the items so later
            // changes to the source do not show here.
            Commands = commandItems?.ToArray() ?? new ICommandItem[0];
        }
        protected virtual async Task CommandSelected(ICommandItem commandItem)
        {
            // The dismissal is awaited first, so the command runs only after the form is gone. A
            // null item or a missing command is skipped silently.
            if (OwnerForm != null)
            {
                await OwnerForm.DismissAsync();
            }

            commandItem?.ExecuteCommand?.Execute(null);
        }
    }
}
