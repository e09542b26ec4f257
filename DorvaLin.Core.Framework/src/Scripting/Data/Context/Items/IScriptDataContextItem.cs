using System;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.Context.Items
{
    public interface IScriptDataContextItem : IDisposable
    {

        string Name { get; }

        /// <summary>
        /// Computed when context is changed, set to true by default.
        /// </summary>
        bool Available { get; }

        /// <summary>
        /// Creates the script-side object for this item; options come from the given provider.
        /// </summary>
        ScriptObjectBase CreateScriptObject(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider);

    }
}
