/*
 * A change listener that does nothing: one shared instance whose Changed event drops every
 * subscription and whose Dispose has no effect.
 */
using System;

namespace DorvaLin.Core.Framework.Scripting.Evaluators.Listeners
{
    public class NullScriptChangeListener : IScriptChangeListener
    {
        public static readonly NullScriptChangeListener Instance = new NullScriptChangeListener();

        public event EventHandler Changed
        {
            add { }
            remove { }
        }

        private NullScriptChangeListener()
        {
        }

        public void Dispose()
        {
        }
    }
}
