using System;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Command.Handler
{
    /// <summary>
    /// Provides the functionality to implement a command handler
    /// </summary>
    public abstract class CommandHandler: ICommandHandler
    {
        #region ICommandHandler Members

        /// <summary>
        /// The definition of the command in the DSL
        /// </summary>
        public DSL.Model.Command.CommandDefinition Definition { get; internal set; }

        /// <summary>
        /// If this is false, the command will not be executed when the handler and/or its target is enabled.
        ///
        /// This does not affect manual triggering of the command via <see cref="ExecuteAsync(CancellationToken)" />.
        /// </summary>
        public virtual bool AllowRepeatedExecution => false;

        /// <summary>
        /// Gets a value in ms that specifies how long the command should wait before the target gets checked for enabled state
        /// after the command was executed.
        ///
        /// For most cases, a delay makes sense for disabled / re-enabled buttons. That's why the default is 2000.
        /// </summary>
        public virtual int RepeatedExecutionDelayMSecs => 2000;

        /// <summary>
        /// The state of execution
        /// </summary>
        protected internal ICommandExecutionContext ExecutionContext { get; internal set; }

        /// <summary>
        /// Contains the command parameters provided by the data model.
        /// </summary>
        protected internal CommandParameters Parameters { get; internal set; }

        /// <summary>
        /// Setting new state does not raise CanExecuteChanged. Callers that change the context must
        /// call OnCanExecuteChanged themselves if listeners depend on it.
        /// </summary>
        internal virtual void SetState(
            ICommandExecutionContext executionContext,
            CommandParameters parameters)
        {
            this.ExecutionContext = executionContext;
            this.Parameters = parameters;
        }

        /// <summary>
        /// Occurs when something changes which effects the outcome of the <see cref="CanExecute" /> method.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// When overridden in a derived class, causes the command to determine if it's able to be executed in its current state.
        /// </summary>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        public virtual CommandCanExecuteState CanExecute()
        {
            // With no execution context, IsExecutable receives null for both form and widget, so
            // overrides must handle null.
            return this.IsExecutable(
                   this.ExecutionContext?.SourceForm,
                   this.ExecutionContext?.SourceWidget)
                ? CommandCanExecuteState.Executable
                : CommandCanExecuteState.NotExecutable;
        }

        /// <summary>
        /// Is the command executable with the given form &amp; widget
        /// </summary>
        /// <param name="sourceForm">Source form view model</param>
        /// <param name="sourceWidget">Source widget view model</param>
        /// <returns>True, if the command can be executed</returns>
        protected virtual bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // By default the command counts as executable on any form and widget, including none.
            return true;
        }

        /// <summary>
        /// Raises the <see cref="CanExecuteChanged" /> event.
        /// </summary>
        protected internal virtual void OnCanExecuteChanged()
        {
            // With no subscribers this does nothing. The sender is always this handler.
            this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Execute the command
        /// </summary>
        /// <param name="cancellationToken">Command cancellation token</param>
        public virtual async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // With no execution context, both arguments are null, so overrides of the two-argument
            // overload must accept null.
            await this.ExecuteAsync(
                this.ExecutionContext?.SourceForm,
                this.ExecutionContext?.SourceWidget);

            // The result is always Unknown, whatever the overloads did. A handler that needs to
            // report success or failure must override this method itself.
            return CommandResult.Unknown;
        }

        /// <summary>
        /// Execute the command on the given form &amp; widget
        /// </summary>
        /// <param name="sourceForm">Source form view model</param>
        /// <param name="sourceWidget">Source widget view model</param>
        protected virtual Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            // Execute runs synchronously on the caller's thread before a task exists, so its
            // exceptions are thrown here rather than stored in the returned task.
            this.Execute(sourceForm, sourceWidget);

            // An already completed task. The bool value is not observable because the return type
            // is plain Task.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Execute the command on the given form &amp; widget
        /// </summary>
        /// <param name="sourceForm">Source form view model</param>
        /// <param name="sourceWidget">Source widget view model</param>
        protected virtual void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {

        }

        /// <summary>
        /// The default unload does nothing.
        /// </summary>
        public virtual void Unload()
        {

        }

        #endregion
    }
}
