/*
 * Binds the shared script-instance base to Jint, with JsValue for values and the parsed Program
 * for scripts.
 */
using Jint.Native;
using Jint.Parser.Ast;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Scripting;

namespace DorvaLin.Scripting
{
	public class ScriptInstance : ScriptInstanceBase<JsValue, Program>
	{
		/// <summary>
		/// Adds no logic; all three arguments go unchanged to the base constructor.
		/// </summary>
		public ScriptInstance(IScriptFactory scriptFactory, string source, IScriptContext<JsValue, Program> scriptContext)
            : base(scriptFactory, source, scriptContext)
        {
        }
    }
}
