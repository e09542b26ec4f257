/*
 * Hands an asynchronous action to the context's source form so the form's ExecuteWithProgressAsync
 * runs it; with a null context or no source form the action is simply awaited directly.
 */
using DorvaLin.Core.Framework.Command;
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext
{
    public static class CommandExecutionContextExtensions
    {
        public static async Task ExecuteWithProgressAsync(this ICommandExecutionContext context, Func<Task> action)
        {
            // The null-conditional covers both a null context and a context whose SourceForm is
            // null, as with the empty and core-data-object contexts.
            if (context?.SourceForm != null)
            {
                await context.SourceForm.ExecuteWithProgressAsync(action);
            }
            else
            {
                await action();
            }
        }


    }
}
