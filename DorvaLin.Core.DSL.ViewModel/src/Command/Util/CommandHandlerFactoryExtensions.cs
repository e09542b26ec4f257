/*
 * Runs a command handler exactly once. Each overload gets a handler from the factory, by command
 * id, by id with a parameters override, or by command definition. It awaits ExecuteAsync with the
 * given token and unloads the handler in a finally block, so the handler is released whether
 * execution returns, throws or is cancelled. If the factory returns no handler, nothing runs and
 * the result is null, so callers must check for a null CommandResult.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;

namespace DorvaLin.Core.DSL.ViewModel.Command.Util
{
    public static class CommandHandlerFactoryExtensions
    {
        public static async Task<CommandResult> ExecuteOnceAsync(this ICommandHandlerFactory commandHandlerFactory, string commandId, ICommandExecutionContext commandExecutionContext, CancellationToken cancellationToken = default)
        {
            // A null handler is not treated as an error; it leads to the null result below.
            var handler = commandHandlerFactory.Create(commandId, commandExecutionContext);

            if (handler != null)
            {
                try
                {
                    return await handler.ExecuteAsync(cancellationToken);
                }
                finally
                {
                    // Unload runs after ExecuteAsync completes or fails, so a handler is never
                    // left loaded after this call.
                    handler.Unload();
                }
            }

            return null;
        }

        public static async Task<CommandResult> ExecuteOnceAsync<TCommandParameters>(
            this ICommandHandlerFactory commandHandlerFactory,
            string commandId,
            ICommandExecutionContext commandExecutionContext,
            CommandParametersOverride<TCommandParameters> parametersOverride,
            CancellationToken cancellationToken = default)
            where TCommandParameters : CommandParameters
        {
            // The override is passed to Create, so the handler is built with the adjusted
            // parameters.
            var handler = commandHandlerFactory.Create(commandId, commandExecutionContext, parametersOverride);

            if (handler != null)
            {
                try
                {
                    return await handler.ExecuteAsync(cancellationToken);
                }
                finally
                {
                    handler.Unload();
                }
            }

            return null;
        }


        /// <summary>
        /// This overload does the same from a model definition instead of an id string.
        /// </summary>
        public static async Task<CommandResult> ExecuteOnceAsync(this ICommandHandlerFactory commandHandlerFactory, Model.Command.CommandDefinition commandDefinition, ICommandExecutionContext commandExecutionContext, CancellationToken cancellationToken = default)
        {
            var handler = commandHandlerFactory.Create(commandDefinition, commandExecutionContext);

            if (handler != null)
            {
                try
                {
                    return await handler.ExecuteAsync(cancellationToken);
                }
                finally
                {
                    handler.Unload();
                }
            }

            return null;
        }
    }
}
