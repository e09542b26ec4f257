using System;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Scripting.Data.Context;
using DorvaLin.Core.Framework.Scripting.Evaluators.Listeners;

namespace DorvaLin.Core.Framework.Scripting
{
    /// <summary>
    /// A script context is meant to be the environment in which scripts are being parsed and executed.
    ///
    /// It is recommended to avoid using multiple <see cref="IScriptContext"/> instances for the same context. The script context handling within the DorvaLin
    /// framework is supposed to always work with a single instance. Otherwise, there may arise unexpected behavior.
    ///
    /// A script context has a limited lifetime that is bound to the life of a parent object it was generated for.
    /// Disposing an <see cref="IScriptContext"/> releases all allocated native resources.
    /// </summary>
    public interface IScriptContext : IDisposable
    {

        /// <summary>
        /// The data context used within this script context.
        /// </summary>
        internal IScriptDataContext DataContext { get; }


        /// <summary>
        /// Creates a new script instance from the given script source in this <see cref="IScriptContext"/>.
        ///
        /// This script context does not only contain the global script context which is configured on app level, but also provides data context variables
        /// for the DorvaLin context (relation, taskbar_list, selection, etc.).
        /// </summary>
        /// <returns>the script instance</returns>
        /// <exception cref="ScriptExecutionFailedException">if anything goes wrong when executing the script.</exception>
        IScriptInstance CreateScriptInstance(string source);


        /// <summary>
        /// Create a new script change listener for the given script property. This listener can be used to track changes of scripts evaluated in this script context.
        /// </summary>
        /// <returns>the change listener</returns>
        /// <exception cref="System.ArgumentNullException">when the scriptProperty is null.</exception>
        IScriptChangeListener CreateScriptChangeListener(IScriptProperty scriptProperty);


        /// <summary>
        /// Parses the given source code in this <see cref="IScriptContext"/>.
        ///
        /// Use this method to detect syntax errors in the given script without evaluating it.
        /// YOU MUST ALWAYS CALL <see cref="IScript.Dispose"/> on the returned <see cref="IScript"/>
        /// instance in order to properly release the native resources.
        /// </summary>
        /// <exception cref="ScriptExecutionFailedException">if the scrip could not be parsed.</exception>
        internal IScript ParseScript(string source);


        /// <summary>
        /// Evaluates the given script in this <see cref="IScriptContext"/>.
        ///
        /// The given script may have been parsed using <see cref="ParseScript(string)"/>.
        /// </summary>
        internal ScriptResult<TResultValue> Evaluate<TResultValue>(IScript script, ScriptExecutionOptions options = null);

    }
}
