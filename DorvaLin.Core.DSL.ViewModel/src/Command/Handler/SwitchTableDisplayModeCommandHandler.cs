/*
 * Toggles a table form between column and summary display, with a label and icon that name the
 * mode the next press switches to. Each getter reads the table from ExecutionContext again.
 * SwitchTableMode raises CustomContentChanged so the label and icon are fetched again after every
 * switch.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.ViewModel.Widget.Table;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("dorvalin.internal.SwitchTableDisplayMode")]
    public class SwitchTableDisplayModeCommandHandler : CommandHandler, ICommandHandlerWithCustomContent
    {
        public bool HasCustomLabel => true;
        
        public string CustomLabel => GetCustomLabel();
        
        public bool HasCustomIcon => true;

        public CrossIcon CustomIcon => GetCustomIcon();
        public event EventHandler CustomContentChanged;
        
        public override CommandCanExecuteState CanExecute()
        {
            if (ExecutionContext.SourceForm?.RootWidget is TableViewModel)
            {
                return CommandCanExecuteState.Executable;
            }

            return CommandCanExecuteState.NotExecutable;
        }

        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            if (!(ExecutionContext.SourceForm?.RootWidget is TableViewModel tableViewModel))
            {
                return Task.FromResult(CommandResult.Failure);
            }
            
            SwitchTableMode(tableViewModel);
            return Task.FromResult(CommandResult.Success);
        }

        private void SwitchTableMode(TableViewModel tableViewModel)
        {
            // The override is chosen from the current DisplayMode: Columns becomes Summary, and
            // any other mode, including Summary, becomes Columns.
            tableViewModel.DisplayModeOverride = tableViewModel.DisplayMode == TableDisplayMode.Columns
                ? TableDisplayMode.Summary
                : TableDisplayMode.Columns;
            
            CustomContentChanged?.Invoke(this, EventArgs.Empty);
        }

        private CrossIcon GetCustomIcon()
        {
            // In column mode the icon shows the summary target; otherwise INTERNAL_ICON shows the
            // columns target.
            if (IsInColumnDisplayMode())
            {
                return CrossCraftyCommandIcons.GetMobileInternalIcon("table-summary");
            }
            
            return CrossCraftyCommandIcons.GetMobileInternalIcon(INTERNAL_ICON);
        }

        /// <summary>
        /// Mirrors GetCustomIcon. Without a table form, the label offers switching to columns.
        /// </summary>
        private string GetCustomLabel()
        {
            if (IsInColumnDisplayMode())
            {
                return Strings.TableDisplayModeSwitchToSummaryTitle;
            }
            
            return Strings.TableDisplayModeSwitchToColumnsTitle;
        }

        private bool IsInColumnDisplayMode()
        {
            // Returns false when the source form is missing or its root widget is not a table.
            return ExecutionContext.SourceForm?.RootWidget is TableViewModel tableViewModel &&
                   tableViewModel.DisplayMode == TableDisplayMode.Columns;
        }

        private const string INTERNAL_ICON = "table-columns";
    }
}
