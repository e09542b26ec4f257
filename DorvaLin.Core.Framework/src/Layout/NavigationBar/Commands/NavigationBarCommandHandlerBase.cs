/*
 * Base for navigation bar command handlers. It gives each handler a fixed execution context
 * without a source form, widget or object, and lets subclasses announce icon changes through
 * IconChanged.
 */
using System;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.Framework.Layout.NavigationBar.Commands
{
    public abstract class NavigationBarCommandHandlerBase : CommandHandler, INavigationBarCommandHandler
    {
        /// <summary>
        /// Navigation bar commands are not raised from a form or widget, so every source lookup
        /// here reports nothing.
        /// </summary>
        private class NavigationBarCommandExecutionContext : ICommandExecutionContext
        {
            #region ICommandExecutionContext

            public IFormViewModel SourceForm => null;

            public WidgetViewModel SourceWidget => null;

            public bool TryGetSourceObject<TSourceObject>(out TSourceObject sourceObject) where TSourceObject : class
            {
                sourceObject = null;
                return false;
            }

            #endregion
        }

        public abstract string IconName { get; }

        public event EventHandler IconChanged;

        protected NavigationBarCommandHandlerBase()
        {
            ExecutionContext = new NavigationBarCommandExecutionContext();
        }

        /// <summary>
        /// Subclasses call this after their IconName value changes, so listening buttons reload the
        /// image.
        /// </summary>
        protected void OnIconChanged()
        {
            IconChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
