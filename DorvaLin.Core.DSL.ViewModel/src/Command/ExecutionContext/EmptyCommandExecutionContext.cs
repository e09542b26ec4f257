/*
 * Null-object command context reached through one shared instance: it has no form or widget, and
 * every source object request fails with null and false.
 */
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext
{
    public class EmptyCommandExecutionContext : ICommandExecutionContext
    {
        public static EmptyCommandExecutionContext Default { get; } =
            new EmptyCommandExecutionContext();

        public IFormViewModel SourceForm => null;

        public WidgetViewModel SourceWidget => null;

        /// <summary>
        /// Private, so Default is the only instance.
        /// </summary>
        private EmptyCommandExecutionContext()
        {
        }

        public bool TryGetSourceObject<TSourceObject>(out TSourceObject sourceObject) where TSourceObject : class
        {
            sourceObject = null;

            return false;
        }
    }
}
